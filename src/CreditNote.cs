/*
 * Hands every step of filling a sales return to one SalesOrder, whose methods accept any
 * SOPDocument, so returns are checked and filled by the same rules as orders. Customer selection
 * goes through the overload that leaves out the promised delivery date.
 */
namespace Sage200_SDK_Orders
{
    /// <summary>
    /// Fills a sales return from the values of an imported CSV file, as SalesOrder fills an
    /// order, with no delivery date and no comment line.
    /// </summary>
    public class CreditNote
    {
        /// <summary>
        /// SalesOrder keeps no fields, so this one instance can serve every call.
        /// </summary>
        private readonly SalesOrder sales = new SalesOrder();

        public void SelectCustomer(Sage.Accounting.SOP.SOPReturn document, Sage.Accounting.SOP.SOPLedger ledger, string customerCode, string id, string reference, string date)
        {
            // Throws ArgumentException when customerCode matches no customer. The date is read as
            // month/day/year, so 05/02/2024 becomes 2 May 2024.
            sales.SelectCustomer(document, ledger, customerCode, id, reference, date);
        }

        public void AmendDeliveryAddress(Sage.Accounting.SOP.SOPReturn document, string addressLine1, string addressLine2, string addressLine3, string addressLine4, string city, string county, string postCode, string deliveryContact)
        {
            sales.AmendDeliveryAddress(document, addressLine1, addressLine2, addressLine3, addressLine4, city, county, postCode, deliveryContact);
        }

        public void AddAnalysisCodes(Sage.Accounting.SOP.SOPReturn document, string columnName, string value)
        {
            // columnName must be the name of a SOPDocument property, such as AnalysisCode2; any
            // other name throws ArgumentException.
            sales.AddAnalysisCodes(document, columnName, value);
        }

        public void AddNonTraceableStandardItemLine(Sage.Accounting.SOP.SOPReturn document, Sage.Accounting.SOP.SOPLedger ledger, string productCode, int warehouseId, string unitName, decimal quantity, decimal unitPrice, decimal discountPercent, decimal discountValue, bool zeroStock)
        {
            // No line is added when the item, its holding in warehouseId or the unit is missing.
            // None is added either when quantity exceeds free stock and zeroStock is false.
            sales.AddNonTraceableStandardItemLine(document, ledger, productCode, warehouseId, unitName, quantity, unitPrice, discountPercent, discountValue, zeroStock);
        }
    }
}
