using System;
using System.Linq;
using System.Reflection;

namespace Sage200_SDK_Orders
{
    /// <summary>
    /// Fills a sales order from the values of an imported CSV file.
    /// </summary>
    public class SalesOrder
    {
        /// <summary>
        /// Sets the customer, the document number and dates and the customer document number.
        /// Dates are month/day/year, as in CreateQuote.
        /// </summary>
        /// <exception cref="ArgumentException">No customer has that account reference.</exception>
        public void SelectCustomer(Sage.Accounting.SOP.SOPOrder order, Sage.Accounting.SOP.SOPLedger ledger, string customerCode, string id, string reference, string date, string deliveryDate)
        {
            SelectCustomer(order, ledger, customerCode, id, reference, date);
            order.PromisedDeliveryDate = ParseDate(deliveryDate);
        }

        internal void SelectCustomer(Sage.Accounting.SOP.SOPDocument document, Sage.Accounting.SOP.SOPLedger ledger, string customerCode, string id, string reference, string date)
        {
            var customer = Sage.Accounting.SalesLedger.CustomerFactory.Factory.Fetch(customerCode);
            if (customer == null)
            {
                throw new ArgumentException("Customer " + customerCode + " does not exist.");
            }
            document.Customer = customer;
            document.DocumentNo = id;
            document.DocumentDate = ParseDate(date);
            document.CustomerDocumentNo = customer.Reference + " " + reference;
        }

        public void AmendDeliveryAddress(Sage.Accounting.SOP.SOPDocument document, string addressLine1, string addressLine2, string addressLine3, string addressLine4, string city, string county, string postCode, string deliveryContact)
        {
            document.DeliveryAddress = new Sage.Accounting.SOP.DeliveryAddress
            {
                AddressLine1 = addressLine1,
                AddressLine2 = addressLine2,
                AddressLine3 = addressLine3,
                AddressLine4 = addressLine4,
                City = city,
                County = county,
                PostCode = postCode,
                Contact = deliveryContact,
            };
        }

        /// <summary>
        /// Sets the analysis code that the column names, e.g. AnalysisCode3.
        /// </summary>
        /// <exception cref="ArgumentException">The document has no analysis code of that name.</exception>
        public void AddAnalysisCodes(Sage.Accounting.SOP.SOPDocument document, string columnName, string value)
        {
            PropertyInfo analysisCode = typeof(Sage.Accounting.SOP.SOPDocument).GetProperty(columnName);
            if (analysisCode == null)
            {
                throw new ArgumentException("There is no analysis code named " + columnName + ".");
            }
            analysisCode.SetValue(document, value);
        }

        /// <summary>
        /// Adds a line for the stock item, from the warehouse with that id, in the selling unit of
        /// that name. Unless zeroStock is set, the quantity may not exceed the warehouse's free stock.
        /// </summary>
        public void AddNonTraceableStandardItemLine(Sage.Accounting.SOP.SOPDocument document, Sage.Accounting.SOP.SOPLedger ledger, string productCode, int warehouseId, string unitName, decimal quantity, decimal unitPrice, decimal discountPercent, decimal discountValue, bool zeroStock)
        {
            Sage.Accounting.Stock.StockItem item = new Sage.Accounting.Stock.StockItems()[productCode];
            if (item == null)
            {
                throw new ArgumentException("Stock item " + productCode + " does not exist.");
            }
            Sage.Accounting.Stock.WarehouseItem holding = item.Holdings.FirstOrDefault(h => h.Warehouse.Id == warehouseId);
            if (holding == null)
            {
                throw new ArgumentException("Stock item " + productCode + " is not held in warehouse " + warehouseId + ".");
            }
            if (!item.Units.Contains(unitName))
            {
                throw new ArgumentException("Stock item " + productCode + " has no selling unit " + unitName + ".");
            }
            if (!zeroStock && quantity > holding.FreeStock)
            {
                throw new InvalidOperationException("Stock item " + productCode + " has " + holding.FreeStock + " free in warehouse " + holding.Warehouse.Name + ", less than " + quantity + ".");
            }

            var line = new Sage.Accounting.SOP.SOPStandardItemLine();
            document.Lines.Add(line);
            line.Item = item;
            line.Warehouse = holding.Warehouse;
            line.UnitName = unitName;
            line.LineQuantity = quantity;
            line.UnitPrice = unitPrice;
            line.DiscountPercent = discountPercent;
            line.DiscountValue = discountValue;
            line.Post(true);
        }

        /// <summary>
        /// Adds a comment line with the text, even when it is empty.
        /// </summary>
        public void AddCommentLine(Sage.Accounting.SOP.SOPOrder order, Sage.Accounting.SOP.SOPLedger ledger, string comment)
        {
            var line = new Sage.Accounting.SOP.SOPCommentLine();
            order.Lines.Add(line);
            line.Comment = comment;
            line.Post(true);
        }

        private static DateTime ParseDate(string date)
        {
            var temp = date.Split('/');
            return new DateTime(Int32.Parse(temp[2]), Int32.Parse(temp[0]), Int32.Parse(temp[1]));
        }
    }
}
