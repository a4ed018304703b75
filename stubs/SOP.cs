// Stand-in for the accounting system's SDK (Sage.Accounting.SOP and Sage.Accounting.Exceptions),
// which can't be had here: sales documents and their lines, posted against the active company.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Sage.Accounting.Exceptions;
using Sage.Accounting.SalesLedger;
using Sage.Accounting.Stock;

namespace Sage.Accounting.Exceptions
{
    /// <summary>The customer's account is on hold.</summary>
    public class Ex20301Exception : Exception
    {
        public Ex20301Exception(string message)
            : base(message)
        {
        }
    }
}

namespace Sage.Accounting.SOP
{
    public enum SOPOrderEntryTypeEnum
    {
        SOP_EntryTypeEnum_OrderEntry,
    }

    public class SOPLedger
    {
        public static SOPLedger CreateNew()
        {
            return new SOPLedger();
        }
    }

    public class SOPUserPermission
    {
        public bool OverrideCreditHolds { get; internal set; }
    }

    public class DeliveryAddress
    {
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string AddressLine4 { get; set; }
        public string City { get; set; }
        public string County { get; set; }
        public string PostCode { get; set; }
        public string Contact { get; set; }

        public override string ToString()
        {
            return string.Join(", ", new[] { AddressLine1, AddressLine2, AddressLine3, AddressLine4, City, County, PostCode }.Where(s => !string.IsNullOrEmpty(s)))
                + "; contact: " + Contact;
        }
    }

    /// <summary>What sales orders, returns and quotes have in common.</summary>
    public abstract class SOPDocument
    {
        protected SOPDocument(string documentType)
        {
            DocumentType = documentType;
        }

        public string DocumentType { get; }
        public SOPOrderEntryTypeEnum EntryType { get; set; }
        public Customer Customer { get; set; }
        public string DocumentNo { get; set; }
        public DateTime DocumentDate { get; set; }
        public string CustomerDocumentNo { get; set; }
        public string ExternalReference { get; set; }
        public Warehouse Warehouse { get; set; }
        public DeliveryAddress DeliveryAddress { get; set; }
        public List<SOPItemLine> Lines { get; } = new List<SOPItemLine>();

        public string AnalysisCode1 { get; set; }
        public string AnalysisCode2 { get; set; }
        public string AnalysisCode3 { get; set; }
        public string AnalysisCode4 { get; set; }
        public string AnalysisCode5 { get; set; }
        public string AnalysisCode6 { get; set; }
        public string AnalysisCode7 { get; set; }
        public string AnalysisCode8 { get; set; }
        public string AnalysisCode9 { get; set; }
        public string AnalysisCode10 { get; set; }
        public string AnalysisCode11 { get; set; }
        public string AnalysisCode12 { get; set; }
        public string AnalysisCode13 { get; set; }
        public string AnalysisCode14 { get; set; }
        public string AnalysisCode15 { get; set; }
        public string AnalysisCode16 { get; set; }
        public string AnalysisCode17 { get; set; }
        public string AnalysisCode18 { get; set; }
        public string AnalysisCode19 { get; set; }
        public string AnalysisCode20 { get; set; }

        /// <summary>The permissions of the active company's user.</summary>
        public SOPUserPermission SOPUserPermission
        {
            get { return new SOPUserPermission { OverrideCreditHolds = Application.Connected.OverrideCreditHolds }; }
        }

        public bool Confirm(params bool[] options)
        {
            return true;
        }

        /// <summary>
        /// Refuses a document with no customer, and one for a customer on hold unless the credit
        /// hold warning is allowed for it.
        /// </summary>
        public bool Post(params bool[] options)
        {
            if (Customer == null)
            {
                throw new InvalidOperationException(DocumentType + " " + DocumentNo + " has no customer.");
            }
            if (Customer.OnHold && !Application.AllowableWarnings.Contains(this, typeof(Ex20301Exception)))
            {
                throw new Ex20301Exception("Customer " + Customer.Reference + " is on hold.");
            }
            return true;
        }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine(DocumentType + " " + DocumentNo + " (" + EntryType + ")");
            text.AppendLine("Customer: " + Customer?.Reference + " " + Customer?.Name);
            text.AppendLine("Document date: " + DocumentDate.ToString("yyyy-MM-dd"));
            AppendDates(text);
            text.AppendLine("Customer document no: " + CustomerDocumentNo);
            AppendIfSet(text, "External reference: ", ExternalReference);
            AppendIfSet(text, "Warehouse: ", Warehouse?.Name);
            AppendIfSet(text, "Delivery address: ", DeliveryAddress);
            for (int i = 1; i <= 20; i++)
            {
                AppendIfSet(text, "AnalysisCode" + i + ": ", GetType().GetProperty("AnalysisCode" + i).GetValue(this));
            }
            for (int i = 0; i < Lines.Count; i++)
            {
                text.AppendLine("Line " + (i + 1) + ": " + Lines[i]);
            }
            return text.ToString();
        }

        protected virtual void AppendDates(StringBuilder text)
        {
        }

        private static void AppendIfSet(StringBuilder text, string label, object value)
        {
            if (value != null)
            {
                text.AppendLine(label + value);
            }
        }
    }

    public class SOPOrder : SOPDocument
    {
        public SOPOrder()
            : base("Sales order")
        {
        }

        public DateTime PromisedDeliveryDate { get; set; }

        protected override void AppendDates(StringBuilder text)
        {
            text.AppendLine("Promised delivery date: " + PromisedDeliveryDate.ToString("yyyy-MM-dd"));
        }
    }

    public class SOPReturn : SOPDocument
    {
        public SOPReturn()
            : base("Sales return")
        {
        }
    }

    public class SOPQuote : SOPDocument
    {
        public SOPQuote()
            : base("Sales quote")
        {
        }
    }

    public abstract class SOPItemLine
    {
        public abstract bool Post(bool options);
    }

    public class SOPStandardItemLine : SOPItemLine
    {
        public StockItem Item { get; set; }
        public Warehouse Warehouse { get; set; }
        public string UnitName { get; set; }
        public decimal LineQuantity { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal DiscountPercent { get; set; }
        public decimal DiscountValue { get; set; }

        /// <summary>Refuses a line with no stock item.</summary>
        public override bool Post(bool options)
        {
            if (Item == null)
            {
                throw new InvalidOperationException("A standard item line needs a stock item.");
            }
            return true;
        }

        public override string ToString()
        {
            return Item.Code + " " + Item.Name + ", quantity " + LineQuantity + " " + UnitName + ", warehouse " + Warehouse?.Name
                + ", unit price " + UnitPrice + ", discount " + DiscountPercent + "% and " + DiscountValue;
        }
    }

    public class SOPCommentLine : SOPItemLine
    {
        public string Comment { get; set; }

        public override bool Post(bool options)
        {
            return true;
        }

        public override string ToString()
        {
            return "comment \"" + Comment + "\"";
        }
    }
}
