/*
 * Logs on through the SAA client in unattended mode, connects a Sage application, makes its first
 * company active and then disconnects in the finally block, so the connection lasts only for this
 * call. Any failure along the way is shown in a message box instead of being thrown to the caller.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Sage.Accounting;
using Sage.ObjectStore;
using Sage.MMS.SAA.Client;

namespace Sage200_SDK_Orders
{
    class Connect
    {
        public static void Run()
        {
            Sage.Accounting.Application application = null;

            try
            {
                SAAClientAPI.Logon(new LogonFlags { UnattendedMode = true });
                application = new Sage.Accounting.Application();
                application.Connect();

                application.ActiveCompany = application.Companies[0];
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (application != null) //disconnect from Sage
                {
                    application.Disconnect();
                }
            }
            
        }

    }
}
