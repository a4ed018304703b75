// Stand-in for the accounting system's SDK (Sage.Accounting.SalesLedger), which can't be had
// here: the customers of the active company.
using System.Linq;

namespace Sage.Accounting.SalesLedger
{
    public class Customer
    {
        public string Reference { get; internal set; }

        public string Name { get; internal set; }

        public bool OnHold { get; internal set; }
    }

    public class CustomerFactory
    {
        public static CustomerFactory Factory { get; } = new CustomerFactory();

        /// <summary>The active company's customer with that account reference, or null.</summary>
        public Customer Fetch(string reference)
        {
            return Application.Connected.Customers.FirstOrDefault(c => c.Reference == reference);
        }
    }
}
