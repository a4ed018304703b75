/*
 * Runs as a command-line batch importer when started with an argument, and as a WinForms window
 * otherwise. In command mode each branch reads directoryLoc, allowZeroStock and either companyID
 * or companyName from the exe's appSettings. It then checks Exports for a file name matching the
 * branch's glob, and a console run with no match ends with exit code 1. Otherwise it connects a
 * Sage.Accounting.Application and selects a company. Each matching file is handed as a
 * StreamReader to a Form1 method (CreateOrder, CreateQuote or CreateCredit), then moved into a
 * Successful or Failed subfolder beside a Results.txt or Error.txt note. The V2 and carrier-charge
 * branches pick the company by name instead of by index and also append progress lines to
 * logging.txt.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using DotNet.Globbing;
using Sage.Accounting;

namespace Sage200_SDK_Orders
{
    /// <summary>
    /// Holds only the entry point and its static constructor. Each command branch in Main builds
    /// its own configuration, connection and file lists, so no state passes from one branch to
    /// another.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// A static constructor runs once before Main's body, so FindAssemblies.FindCore200 has
        /// been called before any command branch creates a Sage object.
        /// </summary>
        static Program()
        {
            Sage200_SDK_Orders.FindAssemblies.FindCore200();
        }

        /// <summary>
        /// WinForms needs the main thread in a single-threaded apartment for the window path at the
        /// bottom of Main.
        /// </summary>
        [System.STAThread]
        private static void Main(string[] args)
        {
            // Any argument selects command mode, and only args[0] is read, so extra arguments are
            // ignored; with no arguments the form opens instead.
            if (args.Length != 0)
            {
                // One Form1 serves every command branch, which only calls its import methods and,
                // in some branches, MyResetForm; Main never shows it.
                Form1 form1 = new Sage200_SDK_Orders.Form1();

                // Help only prints text and does not return, but no branch below matches "help",
                // so nothing else runs. The text lists four commands and leaves out
                // /orderswithcarriercharge and /creditsv2.
                if (args[0].ToLower() == "help" || args[0].ToLower() == "/help" || args[0].ToLower() == "/h")
                    System.Console.WriteLine("List of commands to follow: \n/orders - post all orders in the Exports folder.\n" +
                        "/ordersv2 - post all orders in the Exports folder. (Updated to fix failure parsing issue) \n" +
                        "/quotes - post all quotes in the Exports folder.\n" +
                        "/credits - post all credits in the Exports folder.\n");

                // /orders picks the company by its position (companyID) and writes full exception
                // details, but nothing to logging.txt.
                if (args[0].ToLower() == "orders" || args[0].ToLower() == "/orders")
                {
                    // Opens the exe's own config, saves it back and refreshes the appSettings
                    // section so ConfigurationManager re-reads it on its next use; the values
                    // below come from this opened collection.
                    Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    KeyValueConfigurationCollection keyValue = configuration.AppSettings.Settings;
                    configuration.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection(configuration.AppSettings.SectionInformation.Name);

                    // A missing key gives a null element, so .Value throws here, outside any try,
                    // and ends the run; directoryLoc is joined to @"\Exports" etc. by plain
                    // concatenation, so it must have no trailing backslash.
                    string directoryLoc = keyValue["directoryLoc"].Value;
                    // Parsed as a zero-based index into application.Companies, so "0" means the
                    // first company; text that is not an integer throws a FormatException here,
                    // outside any try.
                    int companyID = int.Parse(keyValue["companyID"].Value);
                    // Kept as text and passed unchanged to each CreateOrder call.
                    string allowZeroStock = keyValue["allowZeroStock"].Value;

                    // Declared outside the try so the import loop below can assign and use it
                    // after the connection block.
                    Glob glob;
                    try
                    {
                        // Created inside the try, so the connection is only reachable within this
                        // block; the import loop relies on Form1, not on this variable.
                        Sage.Accounting.Application application = new Sage.Accounting.Application();

                        // GetFiles with no search option lists only the top level of Exports, so
                        // files already moved into the import subfolders are not seen again.
                        var fileEntries = Directory.GetFiles(directoryLoc + @"\Exports");

                        // Leaving out the first letter lets one pattern match both "Order_1.csv"
                        // and "order_1.csv".
                        Glob pattern = Glob.Parse("*rder*.csv");

                        //flag to determine if csv file exists and if there is a need to connect to pastel.
                        bool csvExist = false;

                        // Each file is opened and closed before its name is checked, so a file
                        // that cannot be opened throws here and sends the run to the catch; the
                        // loop stops at the first matching name.
                        foreach (string filePath in fileEntries)
                        {
                            StreamReader srChecker = new StreamReader(filePath);
                            srChecker.Close();
                            string checkerString = Path.GetFileName(filePath);
                            if (pattern.IsMatch(checkerString))
                            {
                                csvExist = true;
                                break;
                            }
                        }




                        // Connecting only when a matching file exists avoids a Sage login on runs
                        // with nothing to import.
                        if (csvExist == true)
                        {
application.Connect();
                        }
                        else
                        {
                            // Main starts no message loop in command mode, so a command-line run
                            // takes the Environment.Exit path and the process ends with code 1
                            // before any later line runs.
                            if (System.Windows.Forms.Application.MessageLoop)
                                // WinForms app
                                System.Windows.Forms.Application.Exit();
                            else
                                // Console app
                                System.Environment.Exit(1);

                            if (application != null)
                                application.Disconnect();
                        }

                        // Selects the company by position, e.g. companyID 2 picks the third entry;
                        // an index past the end throws and is logged by the catch.
                        application.ActiveCompany = application.Companies[companyID];



                    }
                    catch (Exception e)
                    {
                        // WriteAllText replaces Error.txt, so only the last error of a run is
                        // kept, and the run still goes on to the import loop even if Connect or
                        // company selection failed.
                        System.IO.File.WriteAllText(directoryLoc + @"\Error.txt", e.ToString());
                    }

                    // Both result folders are made before any file is moved into them;
                    // CreateDirectory does nothing when a folder already exists.
                    try
                    {
                        System.IO.Directory.CreateDirectory(directoryLoc + @"\Exports\SuccessfulOrderImports");
                        System.IO.Directory.CreateDirectory(directoryLoc + @"\Exports\FailedOrderImports");
                    }
                    catch (Exception e)
                    {
                        System.IO.File.WriteAllText(directoryLoc + @"\Error.txt", e.ToString());

                    }

                    // Listed again because the scan above only looked for one match and kept no
                    // list.
                    var fileEntriesOrders = Directory.GetFiles(directoryLoc + @"\Exports");

                    // Same pattern as the scan, so the files that justified connecting are the
                    // ones imported here.
                    glob = Glob.Parse("*rder*.csv");

                    // Files whose names do not match are left untouched in Exports.
                    foreach (string filePath in fileEntriesOrders)
                    {
                        string ordersString = Path.GetFileName(filePath);
                        
                        if (glob.IsMatch(ordersString))
                        {
                            // A reader is opened only for matching names and is closed on both the
                            // success and failure paths below.
                            StreamReader sr1 = new StreamReader(filePath);
                            try
                            {
                                // The false argument is the carrier-charge flag; the returned text
                                // becomes the Results note for this file.
                                string results = form1.CreateOrder(sr1, allowZeroStock, false);

                                // Closed before the Move, because an open reader keeps the file in
                                // use and the Move would fail.
                                sr1.Close();

                                // The note name is the full file name plus a suffix, e.g.
                                // "Order_1.csv" gives "Order_1.csvResults.txt".
                                System.IO.File.WriteAllText(directoryLoc + @"\Exports\SuccessfulOrderImports\" + ordersString + "Results.txt", results);
                                // File.Move never overwrites, so a file of the same name already
                                // in SuccessfulOrderImports is deleted first, as WriteAllText
                                // replaces its note.
                                System.IO.File.Delete(directoryLoc + @"\Exports\SuccessfulOrderImports\" + ordersString);
                                System.IO.File.Move(filePath, directoryLoc + @"\Exports\SuccessfulOrderImports\" + ordersString);
                            }
                            catch (Exception e)
                            {
                                // Closed first so the failed file can be moved out of Exports.
                                sr1.Close();
                                // The note gathers the full exception text, its HResult, message,
                                // inner exception, help link and Data on separate lines, e.g.
                                // "Order_1.csvError.txt".
                                System.IO.File.WriteAllText(directoryLoc + @"\Exports\FailedOrderImports\" + ordersString + "Error.txt", e.ToString() + "\n" +
                                    e.HResult.ToString() + "\n" +
                                    e.Message + "\n" +
                                    e.InnerException?.ToString() + "\n" +
                                    e.HelpLink + "\n" +
                                    e.Data.ToString());

                                // File.Delete does not throw when there is no earlier copy, and
                                // clearing one lets the Move below succeed on a rerun of the same
                                // name.
                                System.IO.File.Delete(directoryLoc + @"\Exports\FailedOrderImports\" + ordersString);
                                // Moving the file out of Exports keeps a later run from importing
                                // it a second time.
                                System.IO.File.Move(filePath, directoryLoc + @"\Exports\FailedOrderImports\" + ordersString);
                                
                            }

                        }
                    }
                }

                #region OrdersV2
                // /ordersv2 selects the company by companyName and logs each step to logging.txt,
                // but otherwise follows the same scan, connect, import and move flow as /orders.
                if (args[0].ToLower() == "ordersv2" || args[0].ToLower() == "/ordersv2")
                {
                    // Same config open, save and refresh as in the other branches; a missing key
                    // again throws on .Value.
                    Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    KeyValueConfigurationCollection keyValue = configuration.AppSettings.Settings;
                    configuration.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection(configuration.AppSettings.SectionInformation.Name);

                    // Only directoryLoc, allowZeroStock and companyName are read here; companyID
                    // is not used by this branch.
                    string directoryLoc = keyValue["directoryLoc"].Value;
                    string allowZeroStock = keyValue["allowZeroStock"].Value;

                    // Passed to every CreateOrder call in this branch; the carrier-charge branch
                    // below passes true instead.
                    bool carrierCharge = false;

                    // Called on the shared form1 once, before any file is read.
                    form1.MyResetForm();
                    string companyName = keyValue["companyName"].Value;

                    // Echoes the two settings to the console so a command-line run shows which
                    // folder and company it will use.
                    System.Console.WriteLine(directoryLoc);
                    System.Console.WriteLine(companyName);

                    // Declared outside the try so the Disconnect after the import loop can still
                    // reach it.
                    Sage.Accounting.Application application = new Sage.Accounting.Application();

                    //Set the glob to orders only.
                    Glob glob;
                    // Both start as "OK"; the first successful import sets sendToSage to null and
                    // the first failure sets sendToSageFail to null, and neither is reset for
                    // later files.
                    string sendToSage = "OK";
                    string sendToSageFail = "OK";


                    //Code to connect to the Sage 200 Company.

                    try
                    {
                        // The scan only tests names and opens no files.
                        var fileEntries = Directory.GetFiles(directoryLoc + @"\Exports");

                        Glob pattern = Glob.Parse("*rder*.csv");

                        //flag to determine if csv file exists and if there is a need to connect to pastel.
                        bool csvExist = false;

                        foreach (string filePath in fileEntries)
                        {
                            string checkerString = Path.GetFileName(filePath);

                            if (pattern.IsMatch(checkerString))
                            {
                                csvExist = true;
                                break;
                            }
                        }

                        // logging.txt is appended to and never cleared, so it collects the entries
                        // of every run.
                        if (csvExist == true)
                        {
                            application.Connect();

                            File.AppendAllText(directoryLoc + @"\logging.txt", "\nConnected Successfully\n");
                        }
                        else
                        {
                            // As in /orders, a command-line run with no matching file ends here
                            // with exit code 1.
                            if (System.Windows.Forms.Application.MessageLoop)
                                // WinForms app
                                System.Windows.Forms.Application.Exit();
                            else
                                // Console app
                                System.Environment.Exit(1);

                            if (application != null)
                                application.Disconnect();
                        }

                        //List of all the companies on the sage account.
                        //Couple lines of code to iterate through them, select them 
                        var CompanyNames = new List<string>();
                        // Declared before the try so the loop counter is in scope for the whole
                        // company block.
                        int i = 0;

                        

                        // Each company is made active in turn to read its Name, so CompanyNames
                        // holds the names in the same order as Companies and a position in one is
                        // a position in the other.
                        try
                        {
                            for (i = 0; i < application.Companies.Count; i++)
                            {
                                File.AppendAllText(directoryLoc + @"\logging.txt", "Loading company into company collection: " + application.Companies[i].Name + "\n");
                                application.ActiveCompany = application.Companies[i];
                                CompanyNames.Add(application.ActiveCompany.Name ?? "");
                            }
                        }
                        catch (Exception e)
                        {
                            // A failure part way leaves the names read so far, whose positions
                            // still match Companies; the run carries on to the name lookup.
                            File.AppendAllText(directoryLoc + @"\logging.txt", "Failed to load one of the companies into the company collection.\n");
                            File.AppendAllText(directoryLoc + @"\logging.txt", $"{e}.\n");
                        }
                        
                        // Array.IndexOf compares strings exactly and case by case, e.g. names
                        // ["Demo", "Live"] with companyName "Live" give 1, so Companies[1] is
                        // chosen; "live" gives -1.
                        int arrayIndex = Array.IndexOf(CompanyNames.ToArray(), companyName);

                        // The company loop left the last company active, so this reassignment is
                        // what makes the named one active.
                        if (arrayIndex != -1)
                        {
                            application.ActiveCompany = application.Companies[arrayIndex];
                        }
                        if (arrayIndex == -1)
                        {
                            // An unknown or empty companyName falls back to the first company, and
                            // the log says so. With no companies at all this throws and is caught
                            // below.
                            application.ActiveCompany = application.Companies[0];
                            File.AppendAllText(directoryLoc + @"\logging.txt", "Company Name Not Found. Ensure Company name is exactly as available in Sage. Connected to first Company instead.\n");
                        }

                        // Logs the final choice, whether it came from the name match or from the
                        // fallback.
                        File.AppendAllText(directoryLoc + @"\logging.txt", "Successfully logged on to " + application.ActiveCompany.Name + ".\n");

                    }
                    catch (Exception e)
                    {
                        // Appended rather than overwritten, unlike /orders, so earlier errors stay
                        // in Error.txt.
                        System.IO.File.AppendAllText(directoryLoc + @"\Error.txt", e.ToString());
                    }

                    //Try to create the files, will not crash if exists.
                    System.IO.Directory.CreateDirectory(directoryLoc + @"\Exports\SuccessfulOrderImports");
                    // These calls sit outside any try, so a failure to create either folder ends
                    // the run.
                    System.IO.Directory.CreateDirectory(directoryLoc + @"\Exports\FailedOrderImports");

                    //Set the orders string.
                    string ordersString = "";
                    //Read the path to the csv files into this file variable.
                    var fileEntriesOrders = Directory.GetFiles(directoryLoc + @"\Exports");
                    // Unlike the scan, this pattern has no ".csv", so "Order_1.xlsx" is imported
                    // here even though it alone would not have caused a connection.
                    glob = Glob.Parse("*rder*");


                    // Every top-level file in Exports is visited; the Results and Error notes live
                    // in subfolders and are not listed.
                    foreach (string filePath in fileEntriesOrders)
                    {
                        // Cleared for each file so an earlier file's error message is not written
                        // into this file's note.
                        ordersString = "";

                        // Opened for every file, matching or not, before the name test.
                        StreamReader sr1 = new StreamReader(filePath);

                        string ordersName = Path.GetFileName(filePath);

                        // Logged for every file in Exports, including ones that the pattern then
                        // skips.
                        System.IO.File.AppendAllText(directoryLoc + @"\logging.txt", "Processing order: " + ordersName + "\n");

                        try
                        {
                            // Attempt to add an entry into pastel sage 200
                            //If the glob/csv is in the form of an order.
                            if (glob.IsMatch(ordersName))
                            {
                                // The reader is handed over open; carrierCharge is false in this
                                // branch.
                                string results = form1.CreateOrder(sr1, allowZeroStock, carrierCharge);

                                // Closed before the Move below, which cannot move a file that is
                                // still open.
                                sr1.Close();
                                
                                //write result to a .txt file
                                System.IO.File.WriteAllText(directoryLoc + @"\Exports\SuccessfulOrderImports\" + ordersName + "Results.txt", results);
                                //move the .csv file to show it was imported, successfully.
                                System.IO.File.Delete(directoryLoc + @"\Exports\SuccessfulOrderImports\" + ordersName);
                                // The delete above clears any copy from an earlier run, since Move
                                // will not replace an existing file.
                                System.IO.File.Move(filePath, directoryLoc + @"\Exports\SuccessfulOrderImports\" + ordersName);
                                // The Results text is logged as it stands, with no newline added.
                                System.IO.File.AppendAllText(directoryLoc + @"\logging.txt", "Order successfully loaded: " + results);
                                // Marks that at least one file in this run succeeded.
                                sendToSage = null;
                            }
                        }
                        catch (Exception e)
                        {
                            //If it parses the orders then it fails on one of the tries to load, this allows a file to be marked as failed instead.
                            sr1.Close();
                            // The note holds the complete exception text, stack trace included.
                            System.IO.File.WriteAllText(directoryLoc + @"\Exports\FailedOrderImports\" + ordersName + "Error.txt", e.ToString());
                            //move the .csv file to show it was rejected.
                            System.IO.File.Delete(directoryLoc + @"\Exports\FailedOrderImports\" + ordersName);
                            // The delete before it clears a same-named copy from an earlier run so
                            // this Move can succeed.
                            System.IO.File.Move(filePath, directoryLoc + @"\Exports\FailedOrderImports\" + ordersName);

                            // Only the message goes to logging.txt; the full detail is in the
                            // Error note.
                            System.IO.File.AppendAllText(directoryLoc + @"\logging.txt", "Order failed to import: " + e.Message);
                            // Kept so the follow-up blocks below can quote the message in their
                            // note.
                            ordersString = e.Message;
                            // Marks that at least one file in this run failed.
                            sendToSageFail = null;
                        }

                        // Acts only while no file in this run has succeeded and this file is still
                        // in Exports; the reader is closed for any such file, and the note and
                        // move happen only for matching names.
                        if(sendToSage != null && File.Exists(filePath))
                        {
                            sr1.Close();
                            //If the glob/csv is in the form of an order.
                            if (glob.IsMatch(ordersName))
                            {
                                // WriteAllText replaces any Error note already written for this
                                // name.
                                System.IO.File.WriteAllText(directoryLoc + @"\Exports\FailedOrderImports\" + ordersName + "Error.txt", "Order failed to import into Sage. Error message: \n" + ordersString);
                                System.IO.File.Move(filePath, directoryLoc + @"\Exports\FailedOrderImports\" + ordersName);
                                System.IO.File.AppendAllText(directoryLoc + @"\logging.txt", "Order failed to import: " + ordersString);
                            }
                        }

                        // Same test as above with the extra rule that no file in this run has
                        // failed yet.
                        if (sendToSage != null && sendToSageFail != null && File.Exists(filePath))
                        {
                            sr1.Close();
                            //If the glob/csv is in the form of an order.
                            if (glob.IsMatch(ordersName))
                            {
                                System.IO.File.WriteAllText(directoryLoc + @"\Exports\FailedOrderImports\" + ordersName + "Error.txt", 
                                    "Order failed to import into Sage. Error message: \n" + ordersString);
                                System.IO.File.Move(filePath, directoryLoc + @"\Exports\FailedOrderImports\" + ordersName);

                                System.IO.File.AppendAllText(directoryLoc + @"\logging.txt", "Order failed to import: " + ordersString);
                            }
                        }
                    }

                    // Disconnects once, after every file has been handled.
                    if (application != null)
                        application.Disconnect();
                }
                #endregion
                else if (args[0].ToLower() == "orderswithcarriercharge" || args[0].ToLower() == "/orderswithcarriercharge")
                {
                    // This branch is the else of the /ordersv2 test, reached only when that test
                    // is false. It passes carrierCharge true, lists companies through reflection
                    // and writes its own messages, but otherwise matches /ordersv2.
                    Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    KeyValueConfigurationCollection keyValue = configuration.AppSettings.Settings;
                    configuration.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection(configuration.AppSettings.SectionInformation.Name);

                    string directoryLoc = keyValue["directoryLoc"].Value;
                    string allowZeroStock = keyValue["allowZeroStock"].Value;

                    // Every CreateOrder call in this branch gets true for the carrier-charge flag.
                    bool carrierCharge = true;

                    form1.MyResetForm();
                    string companyName = keyValue["companyName"].Value;

                    System.Console.WriteLine(directoryLoc);
                    System.Console.WriteLine(companyName);

                    // Declared outside the try so the final Disconnect can reach it.
                    Sage.Accounting.Application application = new Sage.Accounting.Application();

                    //Set the glob to orders only.
                    Glob glob;
                    // Same success and failure markers as in /ordersv2, set to null once and never
                    // reset.
                    string sendToSage = "OK";
                    string sendToSageFail = "OK";


                    //Code to connect to the Sage 200 Company.

                    try
                    {
                        // Name-only scan; no file is opened.
                        var fileEntries = Directory.GetFiles(directoryLoc + @"\Exports");

                        Glob pattern = Glob.Parse("*rder*.csv");

                        //flag to determine if csv file exists and if there is a need to connect to pastel.
                        bool csvExist = false;

                        foreach (string filePath in fileEntries)
                        {
                            string checkerString = Path.GetFileName(filePath);

                            if (pattern.IsMatch(checkerString))
                            {
                                csvExist = true;
                                break;
                            }
                        }

                        // Connects only when at least one "*rder*.csv" name exists.
                        if (csvExist == true)
                        {
                            application.Connect();

                            File.AppendAllText(directoryLoc + @"\logging.txt", "Connected Successfully\n");
                        }
                        else
                        {
                            // A command-line run with nothing to import ends here with exit code
                            // 1.
                            if (System.Windows.Forms.Application.MessageLoop)
                                // WinForms app
                                System.Windows.Forms.Application.Exit();
                            else
                                // Console app
                                System.Environment.Exit(1);

                            if (application != null)
                                application.Disconnect();
                        }

                        //List of all the companies on the sage account.
                        //Couple lines of code to iterate through them, select them 
                        var CompanyNames = new List<string>();

                        try
                        {

                            // Looks for a public, non-indexed property named Capacity on the
                            // runtime type of Companies and uses its value as the loop bound. If
                            // the type has no such property, no names are gathered and the lookup
                            // below falls back to the first company.
                            foreach (PropertyInfo o in application.Companies.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0))
                            {
                                if ((o.Name ?? "") == "Capacity")
                                {
                                    // The value is turned to text and parsed, e.g. a Capacity of 4
                                    // gives 4; a null value becomes "", which fails to parse and
                                    // is caught below.
                                    int collectionLength = int.Parse(o.GetValue(application.Companies, null)?.ToString() ?? "");
                                    File.AppendAllText(directoryLoc + @"\logging.txt", $"Length of collection: {collectionLength}\n");

                                    // With Capacity 4 but two companies, i = 2 throws; the catch
                                    // logs it and the two names already read are kept.
                                    for (int i = 0; i < collectionLength; i++)
                                    {
                                        // Logs the company object itself, so the line shows
                                        // whatever its ToString returns.
                                        File.AppendAllText(directoryLoc + @"\logging.txt", $"company in collection: " + application.Companies[i] + "\n");
                                        application.ActiveCompany = application.Companies[i];
                                        CompanyNames.Add(application.ActiveCompany.Name ?? "");
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // The message assumes the loop stopped because the bound was larger
                            // than the number of companies; the full exception is logged next to
                            // show the real cause.
                            File.AppendAllText(directoryLoc + @"\logging.txt", "Broke out because less than the assigned number of companies set up on Sage.\n");
                            File.AppendAllText(directoryLoc + @"\logging.txt", $"{e}.\n");
                        }

                        // Exact, case-sensitive match against the names gathered above; positions
                        // line up with Companies because they were read in order.
                        int arrayIndex = Array.IndexOf(CompanyNames.ToArray(), companyName);

                        if (arrayIndex != -1)
                        {
                            application.ActiveCompany = application.Companies[arrayIndex];
                        }
                        if (arrayIndex == -1)
                        {
                            // With no name match the first company is used; with no companies this
                            // throws and is caught below.
                            application.ActiveCompany = application.Companies[0];
                            File.AppendAllText(directoryLoc + @"\logging.txt", "Company Name Not Found. Ensure Company name is exactly as available in Sage. Connected to first Company instead.\n");
                        }

                        
                    }
                    catch (Exception e)
                    {
                        // Appended, so Error.txt keeps errors from earlier runs.
                        System.IO.File.AppendAllText(directoryLoc + @"\Error.txt", e.ToString());
                    }

                    //Try to create the files, will not crash if exists.
                    System.IO.Directory.CreateDirectory(directoryLoc + @"\Exports\SuccessfulOrderImports");
                    // Outside any try, so a failure here ends the run.
                    System.IO.Directory.CreateDirectory(directoryLoc + @"\Exports\FailedOrderImports");

                    //Read the path to the csv files into this file variable.
                    var fileEntriesOrders = Directory.GetFiles(directoryLoc + @"\Exports");
                    // No ".csv" in this pattern, so any file name containing "rder" is imported.
                    glob = Glob.Parse("*rder*");


                    foreach (string filePath in fileEntriesOrders)
                    {
                        // Opened for every file in Exports before the name test.
                        StreamReader sr1 = new StreamReader(filePath);

                        string ordersName = Path.GetFileName(filePath);
                        
                        try
                        {
                            // Attempt to add an entry into pastel sage 200
                            //If the glob/csv is in the form of an order.
                            if (glob.IsMatch(ordersName))
                            {
                                // The returned text is printed to the console as well as saved as
                                // the Results note.
                                string results = form1.CreateOrder(sr1, allowZeroStock, carrierCharge);
                                System.Console.WriteLine(results);

                                sr1.Close();
                                
                                //write result to a .txt file
                                System.IO.File.WriteAllText(directoryLoc + @"\Exports\SuccessfulOrderImports\" + ordersName + "Results.txt", results);
                                //move the .csv file to show it was imported, successfully.
                                System.IO.File.Delete(directoryLoc + @"\Exports\SuccessfulOrderImports\" + ordersName);
                                System.IO.File.Move(filePath, directoryLoc + @"\Exports\SuccessfulOrderImports\" + ordersName);
                                // Marks that at least one file in this run succeeded.
                                sendToSage = null;
                            }
                        }
                        catch (Exception e)
                        {
                            //If it parses the orders then it fails on one of the tries to load, this allows a file to be marked as failed instead.
                            sr1.Close();
                            // Full exception text goes into the file's Error note.
                            System.IO.File.WriteAllText(directoryLoc + @"\Exports\FailedOrderImports\" + ordersName + "Error.txt", e.ToString());
                            //move the .csv file to show it was rejected.
                            System.IO.File.Delete(directoryLoc + @"\Exports\FailedOrderImports\" + ordersName);
                            System.IO.File.Move(filePath, directoryLoc + @"\Exports\FailedOrderImports\" + ordersName);
                            // The console shows only the message; the full text is in the note.
                            System.Console.WriteLine(e.Message);

                            // logging.txt gets the message alone, with no file name or newline.
                            System.IO.File.AppendAllText(directoryLoc + @"\logging.txt", e.Message);
                            // Marks that at least one file in this run failed.
                            sendToSageFail = null;
                        }

                        // Runs only when no file has succeeded yet, this file is still in Exports
                        // and its name matches.
                        if (sendToSage != null && File.Exists(filePath) && glob.IsMatch(ordersName))
                        {
                            sr1.Close();
                            // A fixed text is written here instead of the exception, since this
                            // path has no exception to quote.
                            System.IO.File.WriteAllText(directoryLoc + @"\Exports\FailedOrderImports\" + ordersName + "Error.txt",
                                "Order failed to submit, Common Reasons: Incorrect CustomerCode or ProductCode does not exist. Please review and resubmit.");
                            System.IO.File.Move(filePath, directoryLoc + @"\Exports\FailedOrderImports\" + ordersName);
                        }

                        // Same test as above, with the extra rule that no file has failed yet in
                        // this run.
                        if (sendToSage != null && sendToSageFail != null && File.Exists(filePath) && glob.IsMatch(ordersName))
                        {
                            sr1.Close();
                            System.IO.File.WriteAllText(directoryLoc + @"\Exports\FailedOrderImports\" + ordersName + "Error.txt",
                                "Order failed to submit, Common Reasons: Incorrect CustomerCode or ProductCode does not exist. Please review and resubmit.");
                            System.IO.File.Move(filePath, directoryLoc + @"\Exports\FailedOrderImports\" + ordersName);
                        }
                    }

                    // One Disconnect after the whole loop.
                    if (application != null)
                        application.Disconnect();

                }

                #region OldQuote
                // /quotes follows /orders step by step, but with a quote pattern, CreateQuote and
                // Quote result folders.
                if (args[0].ToLower() == "quotes" || args[0].ToLower() == "/quotes")
                {
                    // Same config open, save and refresh as the other branches.
                    Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    KeyValueConfigurationCollection keyValue = configuration.AppSettings.Settings;
                    configuration.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection(configuration.AppSettings.SectionInformation.Name);

                    string directoryLoc = keyValue["directoryLoc"].Value;
                    // Zero-based company position; text that is not an integer throws here,
                    // outside any try.
                    int companyID = int.Parse(keyValue["companyID"].Value);
                    string allowZeroStock = keyValue["allowZeroStock"].Value;

                    Glob glob;
                    try
                    {
                        // Local to the try, like in /orders.
                        Sage.Accounting.Application application = new Sage.Accounting.Application();

                        var fileEntries = Directory.GetFiles(directoryLoc + @"\Exports");

                        // Leaving out the first letter matches both "Quote_7.csv" and
                        // "quote_7.csv".
                        Glob pattern = Glob.Parse("*uote*.csv");

                        ///flag to determine if csv file exists and if there is a need to connect to pastel.
                        bool csvExist = false;

                        // Opens each file before testing its name, so a file that cannot be opened
                        // sends the run to the catch; the loop stops at the first match.
                        foreach (string filePath in fileEntries)
                        {
                            StreamReader srChecker = new StreamReader(filePath);
                            srChecker.Close();
                            string checkerString = Path.GetFileName(filePath);

                            if (pattern.IsMatch(checkerString))
                            {
                                csvExist = true;
                                break;
                            }
                        }

                        
                        // Connects only when a quote file exists.
                        if (csvExist == true)
                        {
                            application.Connect();
                        }
                        else
                        {
                            // With no quote file a command-line run ends here with exit code 1.
                            if (System.Windows.Forms.Application.MessageLoop)
                                // WinForms app
                                System.Windows.Forms.Application.Exit();
                            else
                                // Console app
                                System.Environment.Exit(1);
                        }




                        // Selects the company by position; an out-of-range companyID throws and is
                        // logged below.
                        application.ActiveCompany = application.Companies[companyID];


                    }
                    catch (Exception e)
                    {
                        // Replaces Error.txt, so only the latest error is kept, and the run
                        // continues to the import loop.
                        System.IO.File.WriteAllText(directoryLoc + @"\Error.txt", e.ToString());
                    }

                    try
                    {
                        // Creates the quote result folders; an existing folder is left as is.
                        System.IO.Directory.CreateDirectory(directoryLoc + @"\Exports\SuccessfulQuoteImports");
                        System.IO.Directory.CreateDirectory(directoryLoc + @"\Exports\FailedQuoteImports");
                    }
                    catch (Exception e)
                    {
                        System.IO.File.WriteAllText(directoryLoc + @"\Error.txt", e.ToString());

                    }

                    // Listed fresh for the import; only the top level of Exports is read.
                    var fileEntriesQuote = Directory.GetFiles(directoryLoc + @"\Exports");

                    // Same pattern as the scan, so only names that justified connecting are
                    // imported.
                    glob = Glob.Parse("*uote*.csv");

                    foreach (string filePath in fileEntriesQuote)
                    {
                        // Printed once for every file in Exports, matching or not.
                        System.Console.WriteLine("########################################");

                        string quotesString = Path.GetFileName(filePath);

                        // Non-matching files stay in Exports untouched.
                        if (glob.IsMatch(quotesString))
                        {
                            // Opened only for matching names and closed on both paths below.
                            StreamReader sr2 = new StreamReader(filePath);
                            try
                            {
                                // CreateQuote takes no carrier-charge flag; its returned text
                                // becomes the Results note.
                                string results = form1.CreateQuote(sr2, allowZeroStock);

                                sr2.Close();

                                // E.g. "Quote_7.csv" gives "Quote_7.csvResults.txt" in
                                // SuccessfulQuoteImports.
                                System.IO.File.WriteAllText(directoryLoc + @"\Exports\SuccessfulQuoteImports\" + quotesString + "Results.txt", results);
                                System.IO.File.Delete(directoryLoc + @"\Exports\SuccessfulQuoteImports\" + quotesString);
                                System.IO.File.Move(filePath, directoryLoc + @"\Exports\SuccessfulQuoteImports\" + quotesString);
                            }
                            catch (Exception e)
                            {
                                sr2.Close();
                                // The note holds the full exception text only, without the extra
                                // fields /orders adds.
                                System.IO.File.WriteAllText(directoryLoc + @"\Exports\FailedQuoteImports\" + quotesString + "Error.txt", e.ToString());
                                System.IO.File.Delete(directoryLoc + @"\Exports\FailedQuoteImports\" + quotesString);
                                // The delete before it clears an earlier copy so Move can succeed;
                                // the file then leaves Exports.
                                System.IO.File.Move(filePath, directoryLoc + @"\Exports\FailedQuoteImports\" + quotesString);
                            }
                        }
                    }
                }
                #endregion

                #region credit note
                // /credits follows /orders step by step, with a credit pattern, CreateCredit and
                // CreditNote result folders.
                if (args[0].ToLower() == "credits" || args[0].ToLower() == "/credits")
                {
                    // Same config handling as the other branches.
                    Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    KeyValueConfigurationCollection keyValue = configuration.AppSettings.Settings;
                    configuration.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection(configuration.AppSettings.SectionInformation.Name);

                    string directoryLoc = keyValue["directoryLoc"].Value;
                    // Zero-based company position, parsed outside any try.
                    int companyID = int.Parse(keyValue["companyID"].Value);
                    string allowZeroStock = keyValue["allowZeroStock"].Value;

                    Glob glob;
                    try
                    {
                        // Local to the try, like in /orders and /quotes.
                        Sage.Accounting.Application application = new Sage.Accounting.Application();

                        var fileEntries = Directory.GetFiles(directoryLoc + @"\Exports");

                        // The scan uses the loop's pattern below, so "Credit_01.csv" is found too.
                        Glob pattern = Glob.Parse("*redit*.csv");

                        //flag to determine if csv file exists and if there is a need to connect to pastel.
                        bool csvExist = false;

                        // Opens each file before the name test and stops at the first credit file
                        // found.
                        foreach (string filePath in fileEntries)
                        {
                            StreamReader srChecker = new StreamReader(filePath);
                            srChecker.Close();
                            string checkerString = Path.GetFileName(filePath);

                            if (pattern.IsMatch(checkerString))
                            {
                                csvExist = true;
                                break;
                            }
                        }

                        // Connects only when a credit file exists.
                        if (csvExist == true)
                        {application.Connect();
                        }
                        else
                        {
                            // A command-line run with no credit file ends here with exit code 1.
                            if (System.Windows.Forms.Application.MessageLoop)
                                // WinForms app
                                System.Windows.Forms.Application.Exit();
                            else
                                // Console app
                                System.Environment.Exit(1);
                        }




                        // Picks the company by position; an index past the end throws and is
                        // logged below.
                        application.ActiveCompany = application.Companies[companyID];


                    }
                    catch (Exception e)
                    {
                        // Replaces Error.txt; the run still continues to the import loop.
                        System.IO.File.WriteAllText(directoryLoc + @"\Error.txt", e.ToString());
                    }

                    try
                    {
                        // Result folders are named CreditNote, not Credit.
                        System.IO.Directory.CreateDirectory(directoryLoc + @"\Exports\SuccessfulCreditNoteImports");
                        System.IO.Directory.CreateDirectory(directoryLoc + @"\Exports\FailedCreditNoteImports");
                    }
                    catch (Exception e)
                    {
                        System.IO.File.WriteAllText(directoryLoc + @"\Error.txt", e.ToString());

                    }

                    // Top-level files only, listed after the scan.
                    var fileEntriesCredits = Directory.GetFiles(directoryLoc + @"\Exports");

                    // Same pattern as the scan, so "Credit_01.csv" and "credit_01.csv" both match.
                    glob = Glob.Parse("*redit*.csv");

                    // Each matching credit file is imported on its own; a failure moves only that
                    // file.
                    foreach (string filePath in fileEntriesCredits)
                    {
                        string creditsString = Path.GetFileName(filePath);

                        if (glob.IsMatch(creditsString))
                        {
                            // Opened only for matching names and closed on both paths below.
                            StreamReader sr3 = new StreamReader(filePath);
                            try
                            {
                                // CreateCredit takes the reader and allowZeroStock; its returned
                                // text becomes the Results note.
                                string results = form1.CreateCredit(sr3, allowZeroStock);

                                sr3.Close();

                                // E.g. "Credit_01.csv" gives "Credit_01.csvResults.txt" in
                                // SuccessfulCreditNoteImports.
                                System.IO.File.WriteAllText(directoryLoc + @"\Exports\SuccessfulCreditNoteImports\" + creditsString + "Results.txt", results);
                                System.IO.File.Delete(directoryLoc + @"\Exports\SuccessfulCreditNoteImports\" + creditsString);
                                System.IO.File.Move(filePath, directoryLoc + @"\Exports\SuccessfulCreditNoteImports\" + creditsString);
                            }
                            catch (Exception e)
                            {
                                // Closed before the Move so the file is no longer in use.
                                sr3.Close();

                                System.IO.File.WriteAllText(directoryLoc + @"\Exports\FailedCreditNoteImports\" + creditsString + "Error.txt", e.ToString());
                                System.IO.File.Delete(directoryLoc + @"\Exports\FailedCreditNoteImports\" + creditsString);
                                // The delete before it clears an earlier copy so Move can succeed.
                                System.IO.File.Move(filePath, directoryLoc + @"\Exports\FailedCreditNoteImports\" + creditsString);
                            }
                        }
                    }
                }
                #endregion

                #region CreditsV2
                // /creditsv2 mirrors /ordersv2 for credits: it picks the company by name, logs to
                // logging.txt and calls CreateCredit.
                if (args[0].ToLower() == "creditsv2" || args[0].ToLower() == "/creditsv2")
                {
                    // Same config open, save and refresh as the other branches.
                    Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    KeyValueConfigurationCollection keyValue = configuration.AppSettings.Settings;
                    configuration.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection(configuration.AppSettings.SectionInformation.Name);

                    // companyName is used here in place of companyID.
                    string directoryLoc = keyValue["directoryLoc"].Value;
                    string allowZeroStock = keyValue["allowZeroStock"].Value;

                    // Called once on the shared form1 before any credit file is read.
                    form1.MyResetForm();
                    string companyName = keyValue["companyName"].Value;

                    System.Console.WriteLine(directoryLoc);
                    System.Console.WriteLine(companyName);

                    // Declared outside the try so the final Disconnect can reach it.
                    Sage.Accounting.Application application = new Sage.Accounting.Application();

                    Glob glob;
                    // Set to null by the first success and the first failure, and never reset for
                    // later files.
                    string sendToSage = "OK";
                    string sendToSageFail = "OK";


                    //Code to connect to the Sage 200 Company.

                    try
                    {
                        // Name-only scan; no file is opened.
                        var fileEntries = Directory.GetFiles(directoryLoc + @"\Exports");

                        // Unlike "*redit*.csv" in /credits, the first letter is part of this
                        // pattern, so whether "Credit_01.csv" matches depends on how the glob
                        // handles case.
                        Glob pattern = Glob.Parse("*credit*.csv");

                        //flag to determine if csv file exists and if there is a need to connect to pastel.
                        bool csvExist = false;

                        foreach (string filePath in fileEntries)
                        {
                            string checkerString = Path.GetFileName(filePath);

                            if (pattern.IsMatch(checkerString))
                            {
                                csvExist = true;
                                break;
                            }
                        }

                        // Connects only when a matching credit name exists, and logs the
                        // connection.
                        if (csvExist == true)
                        {
                            application.Connect();

                            File.AppendAllText(directoryLoc + @"\logging.txt", "\nConnected Successfully\n");
                        }
                        else
                        {
                            // A command-line run with no matching file ends here with exit code 1.
                            if (System.Windows.Forms.Application.MessageLoop)
                                // WinForms app
                                System.Windows.Forms.Application.Exit();
                            else
                                // Console app
                                System.Environment.Exit(1);

                            if (application != null)
                                application.Disconnect();
                        }

                        //List of all the companies on the sage account.
                        //Couple lines of code to iterate through them, select them 
                        var CompanyNames = new List<string>();
                        // Declared before the try so the counter is in scope for the whole company
                        // block.
                        int i = 0;



                        try
                        {
                            // Reads each company's Name by making it active, so list positions
                            // line up with Companies.
                            for (i = 0; i < application.Companies.Count; i++)
                            {
                                File.AppendAllText(directoryLoc + @"\logging.txt", "Loading company into company collection: " + application.Companies[i].Name + "\n");
                                application.ActiveCompany = application.Companies[i];
                                CompanyNames.Add(application.ActiveCompany.Name ?? "");
                            }
                        }
                        catch (Exception e)
                        {
                            File.AppendAllText(directoryLoc + @"\logging.txt", "Failed to load one of the companies into the company collection.\n");
                            File.AppendAllText(directoryLoc + @"\logging.txt", $"{e}.\n");
                        }

                        // Exact, case-sensitive name match; -1 when companyName is not in the
                        // list.
                        int arrayIndex = Array.IndexOf(CompanyNames.ToArray(), companyName);

                        if (arrayIndex != -1)
                        {
                            application.ActiveCompany = application.Companies[arrayIndex];
                        }
                        if (arrayIndex == -1)
                        {
                            // Falls back to the first company and logs it; with no companies this
                            // throws and is caught below.
                            application.ActiveCompany = application.Companies[0];
                            File.AppendAllText(directoryLoc + @"\logging.txt", "Company Name Not Found. Ensure Company name is exactly as available in Sage. Connected to first Company instead.\n");
                        }

                        File.AppendAllText(directoryLoc + @"\logging.txt", "Successfully logged on to " + application.ActiveCompany.Name + ".\n");

                    }
                    catch (Exception e)
                    {
                        // Appended, so Error.txt keeps earlier errors.
                        System.IO.File.AppendAllText(directoryLoc + @"\Error.txt", e.ToString());
                    }

                    //Try to create the files, will not crash if exists.
                    System.IO.Directory.CreateDirectory(directoryLoc + @"\Exports\SuccessfulCreditNoteImports");
                    // Outside any try, so a failure here ends the run.
                    System.IO.Directory.CreateDirectory(directoryLoc + @"\Exports\FailedCreditNoteImports");

                    //Set the credits string.
                    string creditsString = "";
                    //Read the path to the csv files into this file variable.
                    var fileEntriesCredits = Directory.GetFiles(directoryLoc + @"\Exports");
                    // No ".csv" here, so any name containing "credit" in that case is imported,
                    // e.g. "credit_01.xlsx".
                    glob = Glob.Parse("*credit*");


                    // Visits every top-level file in Exports.
                    foreach (string filePath in fileEntriesCredits)
                    {
                        // Cleared so a message from an earlier file does not reach this file's
                        // note.
                        creditsString = "";

                        // Opened for every file before the name test.
                        StreamReader sr1 = new StreamReader(filePath);

                        string creditsName = Path.GetFileName(filePath);

                        // Logged for every file, including ones the pattern skips.
                        File.AppendAllText(directoryLoc + @"\logging.txt", "Processing credit: " + creditsName + "\n");

                        try
                        {
                            // Attempt to add an entry into pastel sage 200
                            if (glob.IsMatch(creditsName))
                            {
                                // The returned text is saved as the Results note and logged.
                                string results = form1.CreateCredit(sr1, allowZeroStock);

                                sr1.Close();

                                //write result to a .txt file
                                System.IO.File.WriteAllText(directoryLoc + @"\Exports\SuccessfulCreditNoteImports\" + creditsName + "Results.txt", results);
                                //move the .csv file to show it was imported, successfully.
                                System.IO.File.Delete(directoryLoc + @"\Exports\SuccessfulCreditNoteImports\" + creditsName);
                                System.IO.File.Move(filePath, directoryLoc + @"\Exports\SuccessfulCreditNoteImports\" + creditsName);
                                File.AppendAllText(directoryLoc + @"\logging.txt", "Credit successfully loaded: " + results);
                                // Marks that at least one credit succeeded in this run.
                                sendToSage = null;
                            }
                        }
                        catch (Exception e)
                        {
                            //If it parses the credits then it fails on one of the tries to load, this allows a file to be marked as failed instead.
                            sr1.Close();
                            
                            // The full exception text goes into this file's Error note.
                            System.IO.File.WriteAllText(directoryLoc + @"\Exports\FailedCreditNoteImports\" + creditsName + "Error.txt", e.ToString());
                            System.IO.File.Delete(directoryLoc + @"\Exports\FailedCreditNoteImports\" + creditsName);
                            System.IO.File.Move(filePath, directoryLoc + @"\Exports\FailedCreditNoteImports\" + creditsName);
                            File.AppendAllText(directoryLoc + @"\logging.txt", "Credit failed to import: " + e.Message);
                            creditsString = e.Message;
                            // Marks that at least one credit failed in this run.
                            sendToSageFail = null;
                        }

                        // Acts only while no credit has succeeded yet and the file is still in
                        // Exports; the note and move happen only for matching names.
                        if (sendToSage != null && File.Exists(filePath))
                        {
                            sr1.Close();
                            if (glob.IsMatch(creditsName))
                            {
                                // The note quotes creditsString, which holds the last caught
                                // message for this file or "" if there was none.
                                System.IO.File.WriteAllText(directoryLoc + @"\Exports\FailedCreditNoteImports\" + creditsName + "Error.txt", "Credit failed to import into Sage as Sales Return. Error message: \n" + creditsString);
                                System.IO.File.Move(filePath, directoryLoc + @"\Exports\FailedCreditNoteImports\" + creditsName);
                                File.AppendAllText(directoryLoc + @"\logging.txt", "Credit failed to import: " + creditsString);
                            }
                        }

                        // Same test with the extra rule that no credit has failed yet in this run.
                        if (sendToSage != null && sendToSageFail != null && File.Exists(filePath))
                        {
                            sr1.Close();
                            if (glob.IsMatch(creditsName))
                            {
                                System.IO.File.WriteAllText(directoryLoc + @"\Exports\FailedCreditNoteImports\" + creditsName + "Error.txt", "Credit failed to import into Sage As Sales Return. Error message: \n"
                                    + creditsString);
                                System.IO.File.Move(filePath, directoryLoc + @"\Exports\FailedCreditNoteImports\" + creditsName);
                                File.AppendAllText(directoryLoc + @"\logging.txt", "Credit failed to import: " + creditsString);
                            }
                        }
                    }

                    // One Disconnect after all credit files are handled.
                    if (application != null)
                        application.Disconnect();
                }
                #endregion
            }
            else
            {
                // Both calls must come before any window is created, so they precede
                // Application.Run.
                System.Windows.Forms.Application.EnableVisualStyles();
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
                // Opens a new Form1 and blocks until it closes; the command-mode form1 is never
                // made on this path.
                System.Windows.Forms.Application.Run(new Sage200_SDK_Orders.Form1());
            }
        }
    }
}
