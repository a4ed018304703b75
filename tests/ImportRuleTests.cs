/*
 * Runs Form1's CreateOrder, CreateCredit and CreateQuote directly on CSV text held in memory, each
 * after a Sage.Accounting.Application has connected and made a company active by index. Each test
 * checks either the text an import returns or the message or type of the exception it throws.
 * Order is Import fixed to company 0 with a chosen allowZeroStock value.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace Sage200_SDK_Orders.Tests
{
    /// <summary>
    /// The rules the imports rest on, through Form1's import methods as Program calls them,
    /// with the company made active as Program makes it.
    /// </summary>
    public class ImportRuleTests
    {
        private static string Import(int company, Func<Form1, StreamReader, string> create, params string[] rows)
        {
            var application = new Sage.Accounting.Application();
            application.Connect();
            // Companies is indexed by position, and the tests here use only 0 and 1.
            application.ActiveCompany = application.Companies[company];
            // Rows are joined with \n and end with one, as ImportFolder.Add writes a file; the
            // form and the reader are disposed whether the delegate returns or throws.
            using (var form = new Form1())
            using (var file = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(string.Join("\n", rows) + "\n"))))
            {
                return create(form, file);
            }
        }

        private static string Order(string allowZeroStock, params string[] rows)
        {
            return Import(0, (form, file) => form.CreateOrder(file, allowZeroStock), rows);
        }

        [Fact]
        public void AFileWithoutCustomerCodeOrProductCodeIsRefused()
        {
            // This header has every order column but CustomerCode; the credit case below keeps
            // CustomerCode but has no ProductCode column.
            Assert.Equal("Customer Code field not present in input file.", Assert.Throws<ArgumentException>(() =>
                Order("0", "ID,Reference,Date,DeliveryDate,ProductCode,WarehouseID,Unit name,Quantity,Unit price,DiscountPercent,DiscountValue",
                    "1001,PO-1,03/15/2024,03/20/2024,BOARD001,1,Each,1,10,0,0")).Message);
            Assert.Equal("Product Code field not present in input file.", Assert.Throws<ArgumentException>(() =>
                Import(0, (form, file) => form.CreateCredit(file, "0"), "CustomerCode,ID,Reference,Date", "ABS001,7001,CR-1,05/02/2024")).Message);
        }

        [Theory]
        [InlineData("ZZZ999,1001,PO-1,03/15/2024,03/20/2024,BOARD001,1,Each,1,10,0,0", "Customer ZZZ999 does not exist.")]
        [InlineData("ABS001,1001,PO-1,03/15/2024,03/20/2024,NOPE01,1,Each,1,10,0,0", "Stock item NOPE01 does not exist.")]
        [InlineData("ABS001,1001,PO-1,03/15/2024,03/20/2024,CHAIR001,1,Each,1,10,0,0", "Stock item CHAIR001 is not held in warehouse 1.")]
        [InlineData("ABS001,1001,PO-1,03/15/2024,03/20/2024,CHAIR001,2,Box,1,10,0,0", "Stock item CHAIR001 has no selling unit Box.")]
        [InlineData("ABS001,1001,PO-1,03/15/2024,03/20/2024,BOARD001,2,Each,6,10,0,0", "Stock item BOARD001 has 5 free in warehouse Showroom, less than 6.")]
        public void AnUnknownCustomerOrProductOrALineTheRulesRefuseFailsTheOrder(string row, string message)
        {
            // Record.Exception checks only the message, not the exception type. In the last case
            // warehouse 2, Showroom, has 5 of BOARD001 free and the line asks for 6.
            Assert.Equal(message, Record.Exception(() => Order("0", ImportFolder.OrderHeader, row)).Message);
        }

        [Fact]
        public void ItemsWithoutFreeStockAreTakenOnlyWhenAllowZeroStockIs1()
        {
            string row = "ABS001,1001,PO-1,03/15/2024,03/20/2024,DESK001,1,Each,2,10,0,0";

            // With "0", a quantity of 2 against 0 free throws InvalidOperationException; with "1"
            // the same row is posted, and its line, with code, name, quantity and unit, is in the
            // returned text.
            Assert.Equal("Stock item DESK001 has 0 free in warehouse WAREHOUSE, less than 2.",
                Assert.Throws<InvalidOperationException>(() => Order("0", ImportFolder.OrderHeader, row)).Message);
            Assert.Contains("DESK001 Standing Desk, quantity 2 Each", Order("1", ImportFolder.OrderHeader, row));
        }

        [Fact]
        public void ACustomerOnHoldIsPostedOnlyWhereTheUserMayOverrideCreditHolds()
        {
            // HOLD01 in company 0 is posted and named in the result, while the credit for HOLD02
            // in company 1 throws the Sage Ex20301Exception.
            Assert.Contains("Customer: HOLD01 Harbour Supplies Ltd",
                Order("0", ImportFolder.OrderHeader, "HOLD01,1001,PO-1,03/15/2024,03/20/2024,BOARD001,1,Each,1,10,0,0"));
            Assert.Throws<Sage.Accounting.Exceptions.Ex20301Exception>(() => Import(1, (form, file) => form.CreateCredit(file, "0"),
                ImportFolder.CreditHeader, "HOLD02,7001,CR-1,05/02/2024,BOARD001,1,Each,1,10,0,0"));
        }

        [Fact]
        public void AQuoteWhoseItemIsInNoWarehouseNamedWarehouseIsRefused()
        {
            // CHAIR001 is asked for in warehouse 2, and the refusal names the item by its
            // description, Office Chair, not by its code.
            Assert.Equal("Stock Item Office Chair Cannot be located in any warehouse location", Assert.Throws<ArgumentException>(() => Import(0, (form, file) => form.CreateQuote(file, "0"),
                "CustomerCode,ID,Reference,Date,ProductCode,WarehouseID,Unit name,Quantity,Unit price,DiscountPercent,DiscountValue",
                "ABS001,5001,Q-1,04/01/2024,CHAIR001,2,Each,1,10,0,0")).Message);
        }
    }
}
