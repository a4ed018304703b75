/*
 * Imports sales orders, quotes and credit returns into Sage from CSV files placed in an Exports
 * folder. The Connect button opens a Sage connection, stored in the application field, and picks
 * the company named in the app settings. Each post button reads the folder and zero-stock settings
 * and runs every top-level file whose name matches its pattern through CreateOrder, CreateQuote or
 * CreateCredit. It then writes a results or error text file, moves the source file into a success
 * or failure folder and finally disconnects the application field, which ButtonConnect_Click
 * replaces with a fresh connection on its next click.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using CsvHelper;
using System.IO;
using DotNet.Globbing;
using System.Linq;

using System.Configuration;
using Sage.MMS.SAA.Client;
using Sage.Accounting.SOP;

namespace Sage200_SDK_Orders
{
    /// <summary>
    /// Form that imports sales orders, quotes and credits from exported CSV files into Sage.
    /// </summary>
    public partial class Form1 : Form
    {
        /// <summary>
        /// The one Sage connection shared by all handlers; it is null until the Connect button is
        /// first clicked, and the post handlers disconnect it only when it is non-null.
        /// </summary>
        private Sage.Accounting.Application application;

        /// <summary>
        /// Creates this form.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called by all four button handlers to clear the output box before they do their work.
        /// </summary>
        private void ResetForm()
        {
            //clear text box
            richTextBox1.Text = string.Empty;
        }

        public void MyResetForm()
        {
            //clear text box
            richTextBox1.Text = string.Empty;
        }


        /// <summary>
        /// Connect to Sage200 v2019/20 using the SDK API
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonConnect_Click(object sender, EventArgs e)
        {
            // Every error here, including a missing setting or an empty company list, ends in the
            // outer catch, which disconnects and shows the message.
            try
            {
                ResetForm();

                // Disconnects any connection from an earlier click before the field is
                // overwritten, so the old one is not left connected.
                application?.Disconnect();
                application = new Sage.Accounting.Application();
                application.Connect();

                // open the appSetting.config settings
                Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                KeyValueConfigurationCollection settings = config.AppSettings.Settings;
                // Saving with Modified mode writes back only changed settings, and RefreshSection
                // makes later ConfigurationManager reads go back to the file; the values below
                // come from the settings collection already opened either way.
                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);

                // The indexer returns null for an absent key, so a missing directoryLoc or
                // companyName throws here and reaches the outer catch.
                string applicationExportLoc = settings["directoryLoc"].Value;
                string companyName = settings["companyName"].Value;
                List<string> compNames = new List<string>();
                try
                {
                    // Reads each company's name by making that company active in turn, so the last
                    // company is active until the selection below. A null name is stored as an
                    // empty string, which keeps the list indexes in step with Companies.
                    for (int i = 0; i < application.Companies.Count; i++)
                    {
                        application.ActiveCompany = application.Companies[i];
                        compNames.Add(application.ActiveCompany.Name ?? "");
                    }
                }
                catch (Exception mes)
                {
                    // A failure partway through keeps the names gathered so far, so the lookup
                    // below searches only those companies.
                    MessageBox.Show(mes.Message);
                }

                foreach (string compName in compNames)
                {
                    MessageBox.Show("List of company names: " + compName);
                }

                // The match is exact and case-sensitive; "Acme" does not match "ACME".
                int companyIndex = Array.IndexOf(compNames.ToArray(), companyName);
                // Example: names Demo and Live with companyName Live give index 1, so Companies[1]
                // becomes active; compNames was filled in Companies order, so the index maps
                // straight back.
                if (companyIndex != -1)
                {
                    application.ActiveCompany = application.Companies[companyIndex];
                    MessageBox.Show("Company Name Found: " + compNames[companyIndex]);
                }
                if (companyIndex == -1)
                {
                    // Falling back to the first company throws when there are none, and the outer
                    // catch turns that into a disconnect and a message.
                    application.ActiveCompany = application.Companies[0];
                    MessageBox.Show("Company Name Not Found. Ensure Company name is exactly as available in Sage. Connected to first Company instead");
                }

                //ensure we're connected to the correct Sage Company

                MessageBox.Show("Successfully logged on to " + application.ActiveCompany.Name);
            }
            catch (Exception mess)
            {
                if (application != null)
                { //disconnect from Sage
                    application.Disconnect();
                }
                MessageBox.Show(mess.Message);
            }
        }


        /// <summary>
        /// When post Sales has been clicked, it will look for orders and import it
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonPostSales_Click(object sender, EventArgs e)
        {
            // Getting the appSetting.config file location
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // returns all the AppSettings found in that config file
            KeyValueConfigurationCollection settings = config.AppSettings.Settings;
            // The settings are saved and refreshed as in the Connect handler; these reads sit
            // outside any try, so a missing key throws out of the click handler.
            config.Save(ConfigurationSaveMode.Modified);
            // this reloads the section if you have modified only pieces of it
            ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);

            string applicationExportLoc = settings["directoryLoc"].Value;
            // The setting is passed on as text, and only the exact value 1 turns on zero-stock
            // lines; values such as true or 01 leave it off.
            string allowZeroStock = settings["allowZeroStock"].Value;


            ResetForm();

            //creates directory if it doesnt exist already
            System.IO.Directory.CreateDirectory(applicationExportLoc + @"\Exports\SuccessfulOrderImports");
            System.IO.Directory.CreateDirectory(applicationExportLoc + @"\Exports\FailedOrderImports");

            // GetFiles lists only files directly in Exports and not in its subfolders, so files
            // already moved into the success or failure folders are not picked up again.
            string[] filesArray = System.IO.Directory.GetFiles(applicationExportLoc + @"\Exports");
            IEnumerable<string> files = filesArray.ToList<string>();
            // The pattern matches any file name containing rder, such as SalesOrder1.csv; files
            // that do not match stay where they are.
            Glob glob = Glob.Parse("*rder*");

            foreach (string f in files)
            {
                Console.WriteLine("########################################");
                string currentFile = Path.GetFileName(f);
                Console.WriteLine(glob.IsMatch(currentFile));
                if (glob.IsMatch(currentFile))
                {
                    // Only matching files are opened; the branches below close them.
                    StreamReader file = new StreamReader(f);
                    // The reader is opened before this try, so an error while opening the file
                    // escapes the handler and the file is not moved to the failure folder.
                    try
                    {
                        // Any exception from parsing or posting, including a missing column, goes
                        // to the catch below, which marks only this file as failed and moves on to
                        // the next one.
                        string orderResults = CreateOrder(file, allowZeroStock);
                        Console.WriteLine(orderResults);
                        // The reader has to be closed before the move below, because an open
                        // handle would stop the file from being moved.
                        file.Close();
                        // Example: Order1.csv produces Order1.csvResults.txt, which holds the text
                        // that CreateOrder returned and replaces any earlier file of that name.
                        System.IO.File.WriteAllText(applicationExportLoc + @"\Exports\SuccessfulOrderImports\" + currentFile + "Results.txt", orderResults);
                        
                        // File.Move never overwrites, so a file of the same name already in the
                        // target folder is deleted first, as WriteAllText replaces its results.
                        System.IO.File.Delete(applicationExportLoc + @"\Exports\SuccessfulOrderImports\" + currentFile);
                        System.IO.File.Move(f, applicationExportLoc + @"\Exports\SuccessfulOrderImports\" + currentFile);

                    }
                    catch (Exception mes)
                    {
                        file.Close();
                        // The full exception text, stack trace included, goes to a file such as
                        // Order1.csvError.txt in the failure folder, while the message box shows
                        // only the message.
                        System.IO.File.WriteAllText(applicationExportLoc + @"\Exports\FailedOrderImports\" + currentFile + "Error.txt", mes.ToString());

                        System.IO.File.Delete(applicationExportLoc + @"\Exports\FailedOrderImports\" + currentFile);
                        System.IO.File.Move(f, applicationExportLoc + @"\Exports\FailedOrderImports\" + currentFile);


                        Console.WriteLine(mes.Message);

                        // The box holds up the loop until it is dismissed, so several failing
                        // files give one box per file.
                        MessageBox.Show(mes.Message);
                    }
                }   
            }
            // Runs after every file has been tried, whether or not each one succeeded.
            if (application != null)
            { //disconnect from Sage
                application.Disconnect();
            }
        }


        /// <summary>
        /// When post Quotes button has been clicked, it will look for quotes and import them
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonPostQuotes_Click(object sender, EventArgs e)
        {
            // Getting the appSetting.config file location
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // returns all the AppSettings found in that config file
            KeyValueConfigurationCollection settings = config.AppSettings.Settings;
            // The settings are read as for orders; only the folder names and the file pattern
            // differ.
            config.Save(ConfigurationSaveMode.Modified);
            // this reloads the section if you have modified only pieces of it
            ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);

            string applicationExportLoc = settings["directoryLoc"].Value;
            string allowZeroStock = settings["allowZeroStock"].Value;


            ResetForm();

            //creates directory if it doesnt exist already
            System.IO.Directory.CreateDirectory(applicationExportLoc + @"\Exports\SuccessfulQuoteImports");
            System.IO.Directory.CreateDirectory(applicationExportLoc + @"\Exports\FailedQuoteImports");

            string[] filesArray = System.IO.Directory.GetFiles(applicationExportLoc + @"\Exports");
            IEnumerable<string> files = filesArray.ToList<string>();
            // Matches names containing uote, such as Quote_7.csv.
            Glob glob = Glob.Parse("*uote*");

            foreach (string f in files)
            {
                string currentFile = Path.GetFileName(f);
                Console.WriteLine(glob.IsMatch(currentFile));
                if (glob.IsMatch(currentFile))
                {
                    StreamReader file = new StreamReader(f);
                    // CreateQuote reads the stream twice by seeking back to its start, which works
                    // because this reader is over a seekable file.
                    try
                    {
                        string quoteResults = CreateQuote(file, allowZeroStock);
                        Console.WriteLine(quoteResults);
                        file.Close();
                        System.IO.File.WriteAllText(applicationExportLoc + @"\Exports\SuccessfulQuoteImports\" + currentFile + "Results.txt", quoteResults);

                        // Removes an earlier copy so that the move below does not fail on an
                        // existing name.
                        System.IO.File.Delete(applicationExportLoc + @"\Exports\SuccessfulQuoteImports\" + currentFile);
                        System.IO.File.Move(f, applicationExportLoc + @"\Exports\SuccessfulQuoteImports\" + currentFile);

                    }
                    catch (Exception mes)
                    {
                        file.Close();
                        System.IO.File.WriteAllText(applicationExportLoc + @"\Exports\FailedQuoteImports\" + currentFile + "Error.txt", mes.ToString());

                        System.IO.File.Delete(applicationExportLoc + @"\Exports\FailedQuoteImports\" + currentFile);
                        System.IO.File.Move(f, applicationExportLoc + @"\Exports\FailedQuoteImports\" + currentFile);


                        Console.WriteLine(mes.Message);

                        MessageBox.Show(mes.Message);
                    }
                }
            }
            if (application != null)
            { //disconnect from Sage
                application.Disconnect();
            }
        }


        /// <summary>
        /// Create order in sage
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public string CreateOrder(StreamReader file, string allowZeroStock, bool eurekaCustomDev = false)
        {
            // The first Read loads the first row and ReadHeader takes it as the column names, so
            // the loop below starts at the first data row.
            var csvReader = new CsvReader(file);
            csvReader.Read();
            csvReader.ReadHeader();
            // The column checks below compare exact, case-sensitive names against this list, so
            // CustomerCode and customercode are different columns.
            List<string> headers = csvReader.Context.HeaderRecord.ToList();

            SalesOrder sales = new SalesOrder();
            var sopOrder = new Sage.Accounting.SOP.SOPOrder();
            var ledger = Sage.Accounting.SOP.SOPLedger.CreateNew();
            sopOrder.EntryType = Sage.Accounting.SOP.SOPOrderEntryTypeEnum.SOP_EntryTypeEnum_OrderEntry;


            // Index
            int headerIndex = 0;
            // Each row overwrites this with its CommentAsLineItem value, so only the last row's
            // text is used; it stays empty when the column is absent.
            string commentAsLine = "";


            // Each data row becomes one item line, and the first row also supplies the order
            // header, so a one-row file gives an order with a single line.
            while (csvReader.Read())
            {

                //get header details from first line of csv
                if (headerIndex == 0)
                {
                    // Checked on the first data row only, so a file without CustomerCode fails
                    // before any line is added.
                    if (!headers.Exists(x => x == "CustomerCode"))
                    {
                        throw new ArgumentException("Customer Code field not present in input file.");
                    }

                    string customerCode = csvReader.GetField<string>("CustomerCode");
                    string id = csvReader.GetField<string>("ID");
                    string reference = csvReader.GetField<string>("Reference");
                    string date = csvReader.GetField<string>("Date");
                    string deliveryDate = csvReader.GetField<string>("DeliveryDate");

                    // The customer, ID, reference and dates all come from the first data row; the
                    // same columns in later rows are ignored.
                    sales.SelectCustomer(sopOrder, ledger, customerCode, id, reference, date, deliveryDate);

                    // The exception type is registered as an allowable warning for this order only
                    // when the user's permission allows overriding credit holds.
                    if (sopOrder.SOPUserPermission.OverrideCreditHolds)
                    {
                        Sage.Accounting.Application.AllowableWarnings.Add(sopOrder, typeof(Sage.Accounting.Exceptions.Ex20301Exception));
                    }

                    //can amend the AddressLine1 through to post code.
                    if (headers.Exists(x => x == "AddressLine1"))
                    {
                        // The presence of AddressLine1 alone decides whether the delivery address
                        // is amended, using the other address columns and the delivery contact
                        // from the same row.
                        string addressLine1 = csvReader.GetField<string>("AddressLine1");
                        string addressLine2 = csvReader.GetField<string>("AddressLine2");
                        string addressLine3 = csvReader.GetField<string>("AddressLine3");
                        string addressLine4 = csvReader.GetField<string>("AddressLine4");
                        string city = csvReader.GetField<string>("City");
                        string county = csvReader.GetField<string>("County");
                        string postCode = csvReader.GetField<string>("PostCode");
                        string deliveryContact = csvReader.GetField<string>("Sage200 Delivery Contact");

                        sales.AmendDeliveryAddress(sopOrder, addressLine1, addressLine2, addressLine3, addressLine4, city, county, postCode, deliveryContact);
                    }


                    //loop through headers to check if analysis codes are present
                    foreach (string x in headers)
                    {
                        // Every column whose name contains AnalysisCode is passed on together with
                        // its value; for example, AnalysisCode1 and AnalysisCode2 give two calls,
                        // each carrying its column name.
                        if (x.Contains("AnalysisCode"))
                        {
                            string analysis = csvReader.GetField<string>(x);
                            sales.AddAnalysisCodes(sopOrder, x, analysis);

                        }
                    }

                    // Raising the index makes the header block run only once per file.
                    headerIndex += 1;




                }

                //For the SOP order that was created, we make a SOP line item with its details from the csv
                //Adding the different kind of items
                if (!headers.Exists(x => x == "ProductCode"))
                {
                    // A file without ProductCode throws on its first data row, after the customer
                    // has been selected but before any line is added.
                    throw new ArgumentException("Product Code field not present in input file.");
                }

                //normal item
                string productCode = csvReader.GetField<string>("ProductCode");
                // The typed GetField calls convert the text, and an empty or non-numeric
                // WarehouseID, Quantity or price makes CsvHelper throw, which fails the whole
                // file.
                int warehouseId = csvReader.GetField<int>("WarehouseID");
                string unitName = csvReader.GetField<string>("Unit name");
                decimal quantity = csvReader.GetField<decimal>("Quantity");
                decimal unitPrice = csvReader.GetField<decimal>("Unit price");
                decimal discountPercent = csvReader.GetField<decimal>("DiscountPercent");
                decimal discountValue = csvReader.GetField<decimal>("DiscountValue");

                bool zeroStock = false;
                if (allowZeroStock == "1")
                {
                    zeroStock = true;
                }


                // Each row's values go to the helper as one standard item line, with the
                // zero-stock flag passed through for it to act on.
                sales.AddNonTraceableStandardItemLine(sopOrder, ledger, productCode, warehouseId, unitName, quantity, unitPrice, discountPercent, discountValue, zeroStock);


                if (headers.Exists(x => x == "CommentAsLineItem"))
                {
                    commentAsLine = csvReader.GetField<string>("CommentAsLineItem");

                }


            }
            // Called once after all rows, even when no row had a comment, in which case it
            // receives an empty string.
            sales.AddCommentLine(sopOrder, ledger, commentAsLine);

            //final step: after every line combines lines into an order 
            sopOrder.Confirm(true, true, true);
            // Confirm runs before Post; with no data rows the loop never ran, so both act on an
            // order with no customer and no lines.
            sopOrder.Post(true, true);

            // The result is the order's text plus an empty line.
            return $"{sopOrder}" + "\n";
        }



        /// <summary>
        /// Builds a Sage quote from the CSV in two passes over the same stream. The first pass
        /// fills the quote header from the first data row, and the second adds one standard item
        /// line per row. The lines and the quote are posted inside a single transaction that is
        /// committed at the end.
        /// </summary>
        public string CreateQuote(StreamReader file, string allowZeroStock)
        {
            var csvReader = new CsvReader(file);
            csvReader.Read();
            csvReader.ReadHeader();
            List<string> headers = csvReader.Context.HeaderRecord.ToList();

            Quotation quote = new Quotation();

            // When this check returns true, nothing more is read and the fixed text below is
            // returned; the caller treats that text as a successful result and moves the file to
            // the success folder.
            if (Sage.ObjectStore.ClientPortal.Portal.CheckAndCallMethod(this, "AddNewQuote") != true)
            {
                Sage.Accounting.SOP.SOPQuote SOPQuote = new Sage.Accounting.SOP.SOPQuote();

                // Index
                int headerIndex = 0;
                int lineIndex = 0;

                // Every row is read, but only the first one sets the header, which leaves the
                // reader at the end of the file before the second pass.
                while (csvReader.Read())
                {

                    //get header details from first line of csv
                    if (headerIndex == 0)
                    {
                        if (!headers.Exists(x => x == "CustomerCode"))
                        {
                            throw new ArgumentException("Customer Code field not present in input file.");
                        }

                        string customerCode = csvReader.GetField<string>("CustomerCode");
                        // The document number is the ID column with a fixed prefix, so ID 1001
                        // becomes SKY_1001.
                        string ID = "SKY_" + csvReader.GetField<string>("ID");
                        string reference = csvReader.GetField<string>("Reference");
                        string date = csvReader.GetField<string>("Date");

                        var customer = Sage.Accounting.SalesLedger.CustomerFactory.Factory.Fetch(customerCode);
                        SOPQuote.Customer = customer;

                        SOPQuote.DocumentNo = ID;
                        var temp = date.Split('/');
                        // The date is read as month/day/year, so 03/15/2020 splits into 03, 15 and
                        // 2020 and becomes 15 March 2020. Fewer than three parts, or parts that
                        // are not numbers, throw and fail the file.
                        DateTime newDateTime = new DateTime(Int32.Parse(temp[2]), Int32.Parse(temp[0]), Int32.Parse(temp[1]));
                        SOPQuote.DocumentDate = newDateTime;
                        // Joins the customer's own reference and the CSV reference with a space;
                        // for example, ABC01 and PO55 give ABC01 PO55.
                        SOPQuote.CustomerDocumentNo = customer.Reference + " " + reference;

                        headerIndex += 1;
                    }

                }


                // The lines and the quote are posted within this transaction, which is committed
                // only after the quote itself has posted.
                using (Sage.ObjectStore.PersistentObjectTransaction transaction = new Sage.ObjectStore.PersistentObjectTransaction())
                {
                    SOPQuote.ExternalReference = "Optional Ref";

                    //A second pass of same CSV to create the lines
                    file.DiscardBufferedData();
                    // StreamReader keeps text it has already buffered, so DiscardBufferedData must
                    // come before the seek; without it, the new reader would start from stale
                    // buffered text instead of the start of the file.
                    file.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);

                    var csvReader2 = new CsvReader(file);
                    csvReader2.Read();
                    csvReader2.ReadHeader();

                    List<string> newHeaders = csvReader2.Context.HeaderRecord.ToList();

                    

                    while (csvReader2.Read())
                    {
                        
                        Console.WriteLine(lineIndex);

                        //For the SOP order that was created, we make a SOP line item with its details from the csv
                        //Adding the different kind of items
                        if (!newHeaders.Exists(x => x == "ProductCode"))
                        {
                            throw new ArgumentException("Product Code field not present in input file.");
                        }

                        //stock item line
                        string productCode = csvReader2.GetField<string>("ProductCode");
                        Console.WriteLine(productCode);
                        int warehouseId = csvReader2.GetField<int>("WarehouseID");
                        string unitName = csvReader2.GetField<string>("Unit name");
                        decimal quantity = csvReader2.GetField<decimal>("Quantity");
                        decimal unitPrice = csvReader2.GetField<decimal>("Unit price");
                        decimal discountPercent = csvReader2.GetField<decimal>("DiscountPercent");
                        decimal discountValue = csvReader2.GetField<decimal>("DiscountValue");

                        bool zeroStock = false;
                        if (allowZeroStock == "1")
                        {
                            zeroStock = true;
                        }
                        // The stock item is looked up by code for every row, but the warehouse
                        // search below uses only the first row's item.
                        Sage.Accounting.Stock.StockItem item1 = new Sage.Accounting.Stock.StockItems()[productCode];

                        // Only the first line picks the quote's warehouse: one that stocks this
                        // item, is a stock warehouse, is used for sales trading and is named
                        // WAREHOUSE.
                        if (lineIndex == 0)
                        {
                            lineIndex += 1;
                            Sage.Accounting.Stock.Views.StockItemWarehouseViews views = new Sage.Accounting.Stock.Views.StockItemWarehouseViews();
                            views.Query.Filters.Add(new Sage.ObjectStore.Filter("Item", item1));
                            views.Query.Filters.Add(new Sage.ObjectStore.Filter("WarehouseTypeDbKey", Sage.Common.Data.FilterOperator.EqualTo, Sage.Accounting.Stock.WarehouseTypeEnum.WarehouseType_Stock));
                            views.Query.Filters.Add(new Sage.ObjectStore.Filter("UseForSalesTrading", true));
                            views.Query.Filters.Add(new Sage.ObjectStore.Filter("[Warehouse].Name", "WAREHOUSE"));
                            views.Find();
                            if (views.IsEmpty)
                            {
                                // This throw leaves without Commit, and the caller fails the file.
                                throw new ArgumentException("Stock Item " + item1.Name + " Cannot be located in any warehouse location");
                            }
                            // The quote's warehouse is set once, from the first match, and later
                            // rows do not change it.
                            SOPQuote.Warehouse = views.First.WarehouseItem.Warehouse;

                        }

                        // Each line is added to the quote before its item and quantity are set,
                        // and it is then posted on its own inside the transaction.
                        Sage.Accounting.SOP.SOPStandardItemLine line = new Sage.Accounting.SOP.SOPStandardItemLine();
                        SOPQuote.Lines.Add(line);
                        line.Item = item1;

                        line.LineQuantity = quantity;
                        line.Post(true);


                    }


                    
                    // The quote is posted after all its lines and the commit comes next, so a
                    // failure in either leaves the transaction uncommitted.
                    SOPQuote.Post(true);
                    transaction.Commit();
                    return $"{SOPQuote}";
                }


            }
            else
            {
                return "Can't find AddNewQuote method.";
            }



        }


        /// <summary>
        /// Create Credit to Custoemr in sage... we need to import the Sales return List to be able to import the credit. We can then use sales credit function to import it
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public string CreateCredit(StreamReader file, string allowZeroStock)
        {
            // Follows the single-pass layout of CreateOrder but builds a sales return. The first
            // data row sets the customer, address and analysis codes, and every row adds an item
            // line; there is no comment line and no delivery date.
            var csvReader = new CsvReader(file);
            csvReader.Read();
            csvReader.ReadHeader();
            List<string> headers = csvReader.Context.HeaderRecord.ToList();
            CreditNote credits = new CreditNote();
            var sopReturn = new Sage.Accounting.SOP.SOPReturn();
            var ledger = Sage.Accounting.SOP.SOPLedger.CreateNew();

            sopReturn.EntryType = Sage.Accounting.SOP.SOPOrderEntryTypeEnum.SOP_EntryTypeEnum_OrderEntry;

            // Index
            int headerIndex = 0;

            while (csvReader.Read())
            {
                if (headerIndex == 0)
                {
                    if (!headers.Exists(x => x == "CustomerCode"))
                    {
                        throw new ArgumentException("Customer Code field not present in input file.");
                    }

                    string customerCode = csvReader.GetField<string>("CustomerCode");
                    string id = csvReader.GetField<string>("ID");
                    string reference = csvReader.GetField<string>("Reference");
                    string date = csvReader.GetField<string>("Date");
                    // Unlike the order path, no delivery date is read or passed for the return.
                    credits.SelectCustomer(sopReturn, ledger, customerCode, id, reference, date);

                    //true to override customer warning
                    if (sopReturn.SOPUserPermission.OverrideCreditHolds)
                    {
                        Sage.Accounting.Application.AllowableWarnings.Add(sopReturn, typeof(Sage.Accounting.Exceptions.Ex20301Exception));
                    }

                    //can amend the AddressLine1 through to post code.
                    if (headers.Exists(x => x == "AddressLine1"))
                    {
                        string addressLine1 = csvReader.GetField<string>("AddressLine1");
                        string addressLine2 = csvReader.GetField<string>("AddressLine2");
                        string addressLine3 = csvReader.GetField<string>("AddressLine3");
                        string addressLine4 = csvReader.GetField<string>("AddressLine4");
                        string city = csvReader.GetField<string>("City");
                        string county = csvReader.GetField<string>("County");
                        string postCode = csvReader.GetField<string>("PostCode");
                        string deliveryContact = csvReader.GetField<string>("Sage200 Delivery Contact");

                        credits.AmendDeliveryAddress(sopReturn, addressLine1, addressLine2, addressLine3, addressLine4, city, county, postCode, deliveryContact);
                    }

                    // Analysis code columns are matched by name as in CreateOrder, so every header
                    // containing AnalysisCode is forwarded.
                    foreach (string x in headers)
                    {
                        if (x.Contains("AnalysisCode"))
                        {
                            string analysis = csvReader.GetField<string>(x);
                            credits.AddAnalysisCodes(sopReturn, x, analysis);
                        }
                    }

                    headerIndex += 1;
                
                }
                
                //adding item lines

                //For the SOP order that was created, we make a SOP line item with its details from the csv
                //Adding the different kind of items
                if (!headers.Exists(x => x == "ProductCode"))
                {
                    throw new ArgumentException("Product Code field not present in input file.");
                }

                //normal item
                string productCode = csvReader.GetField<string>("ProductCode");
                int warehouseId = csvReader.GetField<int>("WarehouseID");
                string unitName = csvReader.GetField<string>("Unit name");
                decimal quantity = csvReader.GetField<decimal>("Quantity");
                decimal unitPrice = csvReader.GetField<decimal>("Unit price");
                decimal discountPercent = csvReader.GetField<decimal>("DiscountPercent");
                decimal discountValue = csvReader.GetField<decimal>("DiscountValue");

                bool zeroStock = false;
                if (allowZeroStock == "1")
                {
                    zeroStock = true;
                }


                // Every row, the first included, adds one return line with the same fields as an
                // order line.
                credits.AddNonTraceableStandardItemLine(sopReturn, ledger, productCode, warehouseId, unitName, quantity, unitPrice, discountPercent, discountValue, zeroStock);


            }


            //final step: after every line combines lines into an order 
            sopReturn.Confirm(true);
            // Confirm and then Post, each with one argument here against three and two in the
            // order path; the returned text has no trailing newline.
            sopReturn.Post(true);

            return $"{sopReturn}";
        }




        /// <summary>
        /// Button that is clicked to import credits
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ButtonPostCredits_Click(object sender, EventArgs e)
        {
            // Imports credit files the same way the other post buttons import orders and quotes,
            // using the CreditNote success and failure folders.
            Console.WriteLine("Submitting Credits as Sales Returns");

            // Getting the appSetting.config file location
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // returns all the AppSettings found in that config file
            KeyValueConfigurationCollection settings = config.AppSettings.Settings;
            config.Save(ConfigurationSaveMode.Modified);
            // this reloads the section if you have modified only pieces of it
            ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);

            string applicationExportLoc = settings["directoryLoc"].Value;
            string allowZeroStock = settings["allowZeroStock"].Value;


            ResetForm();

            //creates directory if it doesnt exist already
            System.IO.Directory.CreateDirectory(applicationExportLoc + @"\Exports\SuccessfulCreditNoteImports");
            System.IO.Directory.CreateDirectory(applicationExportLoc + @"\Exports\FailedCreditNoteImports");

            string[] filesArray = System.IO.Directory.GetFiles(applicationExportLoc + @"\Exports");
            IEnumerable<string> files = filesArray.ToList<string>();
            // Matches names containing credit, such as Returns_credit_2.csv.
            Glob glob = Glob.Parse("*credit*");

            foreach (string f in files)
            {
                string currentFile = Path.GetFileName(f);
                Console.WriteLine(glob.IsMatch(currentFile));
                if (glob.IsMatch(currentFile))
                {
                    StreamReader file = new StreamReader(f);
                    try
                    {
                        // A file that fails here is still moved to FailedCreditNoteImports with an
                        // Error.txt beside it, and the loop goes on to the next file.
                        string creditResults = CreateCredit(file, allowZeroStock);
                        Console.WriteLine(creditResults);
                        file.Close();
                        System.IO.File.WriteAllText(applicationExportLoc + @"\Exports\SuccessfulCreditNoteImports\" + currentFile + "Results.txt", creditResults);

                        System.IO.File.Delete(applicationExportLoc + @"\Exports\SuccessfulCreditNoteImports\" + currentFile);
                        System.IO.File.Move(f, applicationExportLoc + @"\Exports\SuccessfulCreditNoteImports\" + currentFile);

                    }
                    catch (Exception mes)
                    {
                        file.Close();
                        System.IO.File.WriteAllText(applicationExportLoc + @"\Exports\FailedCreditNoteImports\" + currentFile + "Error.txt", mes.ToString());
                        System.IO.File.Delete(applicationExportLoc + @"\Exports\FailedCreditNoteImports\" + currentFile);
                        System.IO.File.Move(f, applicationExportLoc + @"\Exports\FailedCreditNoteImports\" + currentFile);


                        Console.WriteLine(mes.Message);

                        MessageBox.Show(mes.Message);
                    }
                }
            }
            if (application != null)
            { //disconnect from Sage
                application.Disconnect();
            }
        }
    }
}
