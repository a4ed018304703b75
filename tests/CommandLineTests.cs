/*
 * Runs each import command over a folder of CSV files built by ImportFolder, then checks the exit
 * code and where each file ends up. A file that posts is moved to a Successful…Imports folder,
 * next to a Results.txt that holds the posted document's text. A file that fails goes to a
 * Failed…Imports folder, next to an Error.txt that holds the exception message. Whether NOR001 or
 * ABS001 is found depends on the company that the command connects to.
 */
using System.IO;
using Xunit;

namespace Sage200_SDK_Orders.Tests
{
    /// <summary>The command-line commands, run through the built program.</summary>
    public class CommandLineTests
    {
        [Fact]
        public void HelpPrintsTheCommands()
        {
            var folder = new ImportFolder();

            Assert.Equal(0, folder.Run("help"));

            Assert.Contains("/orders - post all orders in the Exports folder.", folder.Output);
            Assert.Contains("/credits - post all credits in the Exports folder.", folder.Output);
        }

        [Fact]
        public void OrdersPostsIntoTheCompanyAtCompanyId()
        {
            var folder = new ImportFolder();
            // This header lists every optional column. The empty AddressLine2–4 values are dropped
            // from the address text, and CommentAsLineItem becomes a second, comment line after
            // the item line.
            folder.Add("SalesOrder_01.csv",
                "CustomerCode,ID,Reference,Date,DeliveryDate,AddressLine1,AddressLine2,AddressLine3,AddressLine4,City,County,PostCode,Sage200 Delivery Contact,AnalysisCode2,ProductCode,WarehouseID,Unit name,Quantity,Unit price,DiscountPercent,DiscountValue,CommentAsLineItem",
                "NOR001,1001,PO-77,03/15/2024,03/20/2024,1 High St,,,,Leeds,West Yorks,LS1 1AA,Jo Bloggs,North,BOARD001,1,Box,2,10.50,5,0,Ring first");
            // ABS001 is not a customer of company 1, so this file fails in SelectCustomer while
            // the first file still posts. Failures are handled per file, and both the SalesOrder_
            // name and the lower-case order_ name are picked up.
            folder.Add("order_02.csv", ImportFolder.OrderHeader, "ABS001,1002,PO-78,03/15/2024,03/20/2024,BOARD001,1,Each,1,10,0,0");

            Assert.Equal(0, folder.Run("/orders", companyID: "1"));

            Assert.True(File.Exists(folder.Result("SuccessfulOrderImports", "SalesOrder_01.csv")));
            string results = folder.Read("SuccessfulOrderImports", "SalesOrder_01.csvResults.txt");
            Assert.Contains("Sales order 1001", results);
            Assert.Contains("Customer: NOR001 Northern Builders Ltd", results);
            // 03/20/2024, read as month/day/year, prints as 2024-03-20.
            Assert.Contains("Promised delivery date: 2024-03-20", results);
            // The customer's reference and the file's Reference are joined with a space: NOR001
            // and PO-77 give NOR001 PO-77.
            Assert.Contains("Customer document no: NOR001 PO-77", results);
            Assert.Contains("Delivery address: 1 High St, Leeds, West Yorks, LS1 1AA; contact: Jo Bloggs", results);
            Assert.Contains("AnalysisCode2: North", results);
            // The unit price keeps the two decimals written in the CSV (10.50). Box must be one of
            // BOARD001's units, or the line step would throw.
            Assert.Contains("Line 1: BOARD001 Whiteboard, quantity 2 Box, warehouse WAREHOUSE, unit price 10.50, discount 5% and 0", results);
            Assert.Contains("Line 2: comment \"Ring first\"", results);
            Assert.True(File.Exists(folder.Result("FailedOrderImports", "order_02.csv")));
            Assert.Contains("Customer ABS001 does not exist.", folder.Read("FailedOrderImports", "order_02.csvError.txt"));
        }

        [Theory]
        [InlineData("/ordersv2")]
        [InlineData("/orderswithcarriercharge")]
        public void OrdersV2PostIntoTheCompanyNamed(string command)
        {
            var folder = new ImportFolder();
            folder.Add("Order_01.csv", ImportFolder.OrderHeader, "NOR001,1001,PO-77,03/15/2024,03/20/2024,BOARD001,1,Each,2,10,0,0");
            // NOPE01 is no stock item, so this file fails at the line step after its customer has
            // been found.
            folder.Add("order_02.csv", ImportFolder.OrderHeader, "NOR001,1002,PO-78,03/15/2024,03/20/2024,NOPE01,1,Each,1,10,0,0");

            // The second argument gives the company by name, not by id.
            Assert.Equal(0, folder.Run(command, "Northwind Wholesale Ltd"));

            Assert.True(File.Exists(folder.Result("SuccessfulOrderImports", "Order_01.csv")));
            Assert.Contains("Customer: NOR001 Northern Builders Ltd", folder.Read("SuccessfulOrderImports", "Order_01.csvResults.txt"));
            Assert.True(File.Exists(folder.Result("FailedOrderImports", "order_02.csv")));
            Assert.Contains("Stock item NOPE01 does not exist.", folder.Read("FailedOrderImports", "order_02.csvError.txt"));
            Assert.Contains("Connected Successfully", File.ReadAllText(folder.DirectoryLoc + @"\logging.txt"));
        }

        [Fact]
        public void QuotesPostIntoTheCompanyAtCompanyId()
        {
            var folder = new ImportFolder();
            // Quote files have no DeliveryDate column.
            folder.Add("Quote_01.csv", "CustomerCode,ID,Reference,Date,ProductCode,WarehouseID,Unit name,Quantity,Unit price,DiscountPercent,DiscountValue",
                "ABS001,5001,Q-1,04/01/2024,BOARD001,1,Each,3,10,0,0");
            folder.Add("quote_02.csv", "CustomerCode,ID,Reference,Date,ProductCode,WarehouseID,Unit name,Quantity,Unit price,DiscountPercent,DiscountValue",
                "NOR001,5002,Q-2,04/01/2024,BOARD001,1,Each,3,10,0,0");

            Assert.Equal(0, folder.Run("/quotes"));

            Assert.True(File.Exists(folder.Result("SuccessfulQuoteImports", "Quote_01.csv")));
            string results = folder.Read("SuccessfulQuoteImports", "Quote_01.csvResults.txt");
            // The quote number is the CSV ID with SKY_ in front, whereas orders and returns keep
            // the ID as given (1001, 7001).
            Assert.Contains("Sales quote SKY_5001", results);
            Assert.Contains("Document date: 2024-04-01", results);
            Assert.Contains("Warehouse: WAREHOUSE", results);
            Assert.Contains("Line 1: BOARD001 Whiteboard, quantity 3", results);
            // NOR001 is not a customer of the company that /quotes connects to, so quote_02 fails.
            // Only the presence of its error file is checked.
            Assert.True(File.Exists(folder.Result("FailedQuoteImports", "quote_02.csv")));
            Assert.True(File.Exists(folder.Result("FailedQuoteImports", "quote_02.csvError.txt")));
        }

        [Fact]
        public void CreditsPostSalesReturnsIntoTheCompanyAtCompanyId()
        {
            var folder = new ImportFolder();
            // WarehouseID 2 selects the item's Showroom holding, whose name appears on the line.
            folder.Add("Credit_01.csv", ImportFolder.CreditHeader, "ABS001,7001,CR-1,05/02/2024,BOARD001,2,Each,1,10,0,0");
            // This file has no ProductCode column, so it fails with the missing-field message
            // checked below.
            folder.Add("Credit_02.csv", "CustomerCode,ID,Reference,Date,WarehouseID", "ABS001,7002,CR-2,05/02/2024,1");

            Assert.Equal(0, folder.Run("/credits"));

            Assert.True(File.Exists(folder.Result("SuccessfulCreditNoteImports", "Credit_01.csv")));
            string results = folder.Read("SuccessfulCreditNoteImports", "Credit_01.csvResults.txt");
            Assert.Contains("Sales return 7001", results);
            Assert.Contains("Customer: ABS001 ABS Garages Ltd", results);
            Assert.Contains("warehouse Showroom", results);
            Assert.True(File.Exists(folder.Result("FailedCreditNoteImports", "Credit_02.csv")));
            Assert.Contains("Product Code field not present in input file.", folder.Read("FailedCreditNoteImports", "Credit_02.csvError.txt"));
        }

        [Fact]
        public void CreditsV2PostIntoTheCompanyNamed()
        {
            var folder = new ImportFolder();
            folder.Add("credit_01.csv", ImportFolder.CreditHeader, "NOR001,7001,CR-1,05/02/2024,BOARD001,1,Box,1,10,0,0");
            // ABS001 is not a customer of Northwind Wholesale Ltd, so this file fails while
            // credit_01 posts.
            folder.Add("credit_02.csv", ImportFolder.CreditHeader, "ABS001,7002,CR-2,05/02/2024,BOARD001,1,Box,1,10,0,0");

            Assert.Equal(0, folder.Run("/creditsv2", "Northwind Wholesale Ltd"));

            Assert.Contains("Customer: NOR001 Northern Builders Ltd", folder.Read("SuccessfulCreditNoteImports", "credit_01.csvResults.txt"));
            Assert.Contains("Customer ABS001 does not exist.", folder.Read("FailedCreditNoteImports", "credit_02.csvError.txt"));
            Assert.Contains("Successfully logged on to Northwind Wholesale Ltd.", File.ReadAllText(folder.DirectoryLoc + @"\logging.txt"));
        }

        [Theory]
        [InlineData("/ordersv2", "Order_01.csv", "SuccessfulOrderImports")]
        [InlineData("/orderswithcarriercharge", "Order_01.csv", "SuccessfulOrderImports")]
        [InlineData("/creditsv2", "credit_01.csv", "SuccessfulCreditNoteImports")]
        public void AnUnknownCompanyNameFallsBackToTheFirstCompanyAndIsLogged(string command, string name, string successful)
        {
            var folder = new ImportFolder();
            // ABS001 is a customer of the first company, so a posted result shows that the unknown
            // name led to a connection there.
            folder.Add(name, ImportFolder.OrderHeader, "ABS001,1001,PO-77,03/15/2024,03/20/2024,BOARD001,1,Each,2,10,0,0");

            Assert.Equal(0, folder.Run(command, "No Such Company Ltd"));

            Assert.Contains("Customer: ABS001 ABS Garages Ltd", folder.Read(successful, name + "Results.txt"));
            Assert.Contains("Company Name Not Found. Ensure Company name is exactly as available in Sage. Connected to first Company instead.",
                File.ReadAllText(folder.DirectoryLoc + @"\logging.txt"));
        }

        [Theory]
        [InlineData("/orders")]
        [InlineData("/ordersv2")]
        [InlineData("/orderswithcarriercharge")]
        [InlineData("/quotes")]
        [InlineData("/credits")]
        [InlineData("/creditsv2")]
        public void WithNoMatchingFileTheRunEndsWithExitCode1(string command)
        {
            var folder = new ImportFolder();
            // Only readme.txt is present, so no file matches the command and the run returns 1
            // instead of 0.
            folder.Add("readme.txt", "nothing to import");

            Assert.Equal(1, folder.Run(command));
        }

        [Theory]
        [InlineData("/ordersv2", "order", "FailedOrderImports")]
        [InlineData("/orderswithcarriercharge", "order", "FailedOrderImports")]
        [InlineData("/creditsv2", "credit", "FailedCreditNoteImports")]
        public void FailedFilesBeforeAnySuccessAreEachMovedOnceAndOtherFilesStay(string command, string name, string failed)
        {
            var folder = new ImportFolder();
            // Both files have only ID and Reference, so each fails on the missing CustomerCode
            // column. Each must end up in the failed folder exactly once.
            folder.Add(name + "_01.csv", "ID,Reference", "1,A");
            folder.Add(name + "_02.csv", "ID,Reference", "2,B");
            // Quote_01.csv matches neither order nor credit names, so it must remain in Exports.
            folder.Add("Quote_01.csv", "ID,Reference", "3,C");

            Assert.Equal(0, folder.Run(command));

            Assert.True(File.Exists(folder.Export("Quote_01.csv")));

            foreach (string file in new[] { name + "_01.csv", name + "_02.csv" })
            {
                Assert.True(File.Exists(folder.Result(failed, file)));
                Assert.Contains("Customer Code field not present in input file.", folder.Read(failed, file + "Error.txt"));
            }
        }

        [Theory]
        [InlineData("/orders", "order", "Order")]
        [InlineData("/ordersv2", "order", "Order")]
        [InlineData("/orderswithcarriercharge", "order", "Order")]
        [InlineData("/quotes", "quote", "Quote")]
        [InlineData("/credits", "credit", "CreditNote")]
        [InlineData("/creditsv2", "credit", "CreditNote")]
        public void AFileNamedAsOneFromAnEarlierRunReplacesIt(string command, string name, string kind)
        {
            var folder = new ImportFolder();
            folder.Add(name + "_01.csv", ImportFolder.OrderHeader, "ABS001,1001,PO-77,03/15/2024,03/20/2024,BOARD001,1,Each,2,10,0,0");
            folder.Add(name + "_02.csv", "ID,Reference", "2,B");
            // Files of the same names, holding the text earlier, already sit in the results
            // folders. The run must replace them rather than fail or skip the move.
            folder.AddResult("Successful" + kind + "Imports", name + "_01.csv", "earlier");
            folder.AddResult("Failed" + kind + "Imports", name + "_02.csv", "earlier");

            Assert.Equal(0, folder.Run(command));

            // The moved CSV starts with its own header, which proves that the earlier text was
            // overwritten.
            Assert.StartsWith("CustomerCode", folder.Read("Successful" + kind + "Imports", name + "_01.csv"));
            Assert.StartsWith("ID,Reference", folder.Read("Failed" + kind + "Imports", name + "_02.csv"));
        }
    }
}
