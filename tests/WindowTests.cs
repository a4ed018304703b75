/*
 * Drives a shown Form1 by clicking its buttons, then checks the message boxes each click raises
 * and the files the imports leave under an ImportFolder's Exports folder. Click first rewrites the
 * running executable's appSettings with the folder's path and a company name, then presses a
 * button while a timer closes every other open form and records its text. Each test clicks
 * buttonConnect before any post, then reads results back through ImportFolder.Read and
 * ImportFolder.Result.
 */
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Sage200_SDK_Orders.Tests
{
    /// <summary>The window's buttons, clicked on a shown Form1.</summary>
    public class WindowTests
    {
        /// <summary>
        /// Writes the settings as the form reads them, clicks the button and closes each message
        /// box it shows; returns their texts.
        /// </summary>
        private static List<string> Click(Form1 form, string button, ImportFolder folder, string companyName = "Demo Trading Ltd")
        {
            // The settings go to the configuration of the running test executable, which the form
            // reads in this process.
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            KeyValueConfigurationCollection settings = config.AppSettings.Settings;
            // Clearing first means no key from an earlier test survives into this one.
            settings.Clear();
            settings.Add("directoryLoc", folder.DirectoryLoc);
            settings.Add("companyID", "0");
            settings.Add("companyName", companyName);
            settings.Add("allowZeroStock", "0");
            config.Save(ConfigurationSaveMode.Modified);
            // Without RefreshSection, ConfigurationManager would keep serving its cached
            // appSettings, and the form would see the previous test's values.
            ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);

            var shown = new List<string>();
            // A Windows Forms timer ticks on the UI thread, so it fires while a modal message box
            // pumps messages; each tick closes every form except the one under test, which lets
            // the blocked PerformClick go on.
            using (var timer = new Timer { Interval = 20 })
            {
                timer.Tick += (sender, e) =>
                {
                    // ToList copies OpenForms before any form is closed, because closing removes
                    // the form from the collection being enumerated.
                    foreach (Form open in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                    {
                        // Mono's message box draws its text itself and keeps it in this field.
                        shown.Add(open.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(open) as string ?? open.Text);
                        open.Close();
                    }
                };
                // The button is looked up by its control name; a name that matches no control
                // gives null, and the call on it throws NullReferenceException.
                timer.Start();
                ((Button)form.Controls[button]).PerformClick();
            }
            // The timer is disposed when the using block ends, so it closes nothing after the
            // click; the texts are in the order the boxes were closed.
            return shown;
        }

        private static Form1 ShowForm()
        {
            // The form is shown because PerformClick raises Click only on a button that can be
            // selected, which needs it visible.
            var form = new Form1();
            form.Show();
            return form;
        }

        [Fact]
        public void ConnectSelectsTheCompanyNamed()
        {
            using (Form1 form = ShowForm())
            {
                // Connect shows one box for each company listed, then one for the match and one
                // for the logon, and this array checks that order too.
                Assert.Equal(new[]
                {
                    "List of company names: Demo Trading Ltd",
                    "List of company names: Northwind Wholesale Ltd",
                    "Company Name Found: Northwind Wholesale Ltd",
                    "Successfully logged on to Northwind Wholesale Ltd",
                }, Click(form, "buttonConnect", new ImportFolder(), "Northwind Wholesale Ltd"));
            }
        }

        [Fact]
        public void ConnectFallsBackToTheFirstCompany()
        {
            using (Form1 form = ShowForm())
            {
                List<string> shown = Click(form, "buttonConnect", new ImportFolder(), "No Such Company Ltd");

                // When no name matches, a warning box is shown and the logon that follows is to
                // Demo Trading Ltd, the first company.
                Assert.Contains("Company Name Not Found. Ensure Company name is exactly as available in Sage. Connected to first Company instead", shown);
                Assert.Equal("Successfully logged on to Demo Trading Ltd", shown.Last());
            }
        }

        [Fact]
        public void PostSalesImportsTheOrders()
        {
            var folder = new ImportFolder();
            // The second file's name starts in lower case and names an unknown customer; both
            // files are still taken, one to each result folder.
            folder.Add("Order_01.csv", ImportFolder.OrderHeader, "ABS001,1001,PO-77,03/15/2024,03/20/2024,BOARD001,1,Each,2,10,0,0");
            folder.Add("order_02.csv", ImportFolder.OrderHeader, "ZZZ999,1002,PO-78,03/15/2024,03/20/2024,BOARD001,1,Each,2,10,0,0");
            using (Form1 form = ShowForm())
            {
                Click(form, "buttonConnect", folder);

                // The good file raises no box, so the failure's message is the only text shown.
                Assert.Equal(new[] { "Customer ZZZ999 does not exist." }, Click(form, "buttonPost", folder));
            }

            // A success puts the CSV and a Results.txt named after it in the successful folder; a
            // failure puts the CSV and an Error.txt beside it in the failed folder.
            Assert.Contains("Sales order 1001", folder.Read("SuccessfulOrderImports", "Order_01.csvResults.txt"));
            Assert.True(File.Exists(folder.Result("SuccessfulOrderImports", "Order_01.csv")));
            Assert.True(File.Exists(folder.Result("FailedOrderImports", "order_02.csv")));
            Assert.True(File.Exists(folder.Result("FailedOrderImports", "order_02.csvError.txt")));
        }

        [Fact]
        public void PostQuotesImportsTheQuotes()
        {
            var folder = new ImportFolder();
            folder.Add("Quote_01.csv", "CustomerCode,ID,Reference,Date,ProductCode,WarehouseID,Unit name,Quantity,Unit price,DiscountPercent,DiscountValue",
                "ABS001,5001,Q-1,04/01/2024,BOARD001,1,Each,3,10,0,0");
            using (Form1 form = ShowForm())
            {
                Click(form, "buttonConnect", folder);

                Assert.Empty(Click(form, "buttonQuotes", folder));
            }

            // The result names the quote by the file's ID, 5001, with a prefix in front of it.
            Assert.Contains("Sales quote SKY_5001", folder.Read("SuccessfulQuoteImports", "Quote_01.csvResults.txt"));
            Assert.True(File.Exists(folder.Result("SuccessfulQuoteImports", "Quote_01.csv")));
        }

        [Fact]
        public void PostCreditsImportsTheCredits()
        {
            var folder = new ImportFolder();
            folder.Add("credit_01.csv", ImportFolder.CreditHeader, "NOR001,7001,CR-1,05/02/2024,BOARD001,1,Each,1,10,0,0");
            using (Form1 form = ShowForm())
            {
                // NOR001 is looked up in Northwind Wholesale Ltd, so Connect is given that name.
                Click(form, "buttonConnect", folder, "Northwind Wholesale Ltd");

                Assert.Empty(Click(form, "buttonCredits", folder));
            }

            Assert.Contains("Sales return 7001", folder.Read("SuccessfulCreditNoteImports", "credit_01.csvResults.txt"));
            Assert.True(File.Exists(folder.Result("SuccessfulCreditNoteImports", "credit_01.csv")));
        }

        [Fact]
        public void APostDisconnectsSoTheNextPostFailsUntilConnectIsClickedAgain()
        {
            var folder = new ImportFolder();
            using (Form1 form = ShowForm())
            {
                Click(form, "buttonConnect", folder);
                // This post runs with nothing in Exports, yet it still ends the connection.
                Click(form, "buttonPost", folder);
                folder.Add("Order_01.csv", ImportFolder.OrderHeader, "ABS001,1001,PO-77,03/15/2024,03/20/2024,BOARD001,1,Each,2,10,0,0");

                // The file is written only after the first post, so the second post finds it and,
                // with no company, fails it with this message.
                Assert.Equal(new[] { "No company is connected." }, Click(form, "buttonPost", folder));
            }

            Assert.True(File.Exists(folder.Result("FailedOrderImports", "Order_01.csv")));
        }

        [Theory]
        [InlineData("buttonPost", "order", "Order", "Quote_01.csv")]
        [InlineData("buttonQuotes", "quote", "Quote", "credit_01.csv")]
        [InlineData("buttonCredits", "credit", "CreditNote", "order_01.csv")]
        public void APostReplacesFilesNamedAsOnesFromAnEarlierPostAndLeavesNoOtherFileOpen(string button, string name, string kind, string other)
        {
            var folder = new ImportFolder();
            // Each kind reuses the order header and row for its _01 file; _02 has no CustomerCode
            // column, so it fails, and the other file is named for a different button.
            folder.Add(name + "_01.csv", ImportFolder.OrderHeader, "ABS001,1001,PO-77,03/15/2024,03/20/2024,BOARD001,1,Each,2,10,0,0");
            folder.Add(name + "_02.csv", "ID,Reference", "2,B");
            folder.Add(other, "ID,Reference", "3,C");
            // Files left by an earlier post sit where this post puts the new ones, so the new
            // files must replace them.
            folder.AddResult("Successful" + kind + "Imports", name + "_01.csv", "earlier");
            folder.AddResult("Failed" + kind + "Imports", name + "_02.csv", "earlier");
            using (Form1 form = ShowForm())
            {
                Click(form, "buttonConnect", folder);

                // Only the _02 failure shows a box; the _01 file and the other button's file raise
                // nothing.
                Assert.Equal(new[] { "Customer Code field not present in input file." }, Click(form, button, folder));
            }

            // Each replaced file now starts with its new CSV's header, not with the text
            // "earlier".
            Assert.StartsWith("CustomerCode", folder.Read("Successful" + kind + "Imports", name + "_01.csv"));
            Assert.StartsWith("ID,Reference", folder.Read("Failed" + kind + "Imports", name + "_02.csv"));
            // Another button's file is not held open, so that button can move it.
            using (new FileStream(folder.Export(other), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
            }
        }
    }
}
