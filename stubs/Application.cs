// Stand-in for the accounting system's SDK (Sage.Accounting), which can't be had here: the
// companies come from SageData.xml beside the program, and the active company is the one that
// customers, stock and views are read from.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Sage.Accounting.SalesLedger;
using Sage.Accounting.Stock;

namespace Sage.Accounting
{
    public class Application
    {
        private static Company connected;

        /// <summary>Warnings that a document's Post lets through, per document.</summary>
        public static AllowableWarnings AllowableWarnings { get; } = new AllowableWarnings();

        public Companies Companies { get; } = new Companies();

        public Company ActiveCompany
        {
            get { return connected; }
            set { connected = value; }
        }

        /// <summary>The active company; throws when none is connected.</summary>
        internal static Company Connected
        {
            get { return connected ?? throw new InvalidOperationException("No company is connected."); }
        }

        /// <summary>Reads the companies from SageData.xml beside the program.</summary>
        public void Connect()
        {
            XDocument data = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SageData.xml"));
            Companies.Clear();
            foreach (XElement company in data.Root.Elements("Company"))
            {
                Companies.Add(Company.Read(company));
            }
        }

        public void Disconnect()
        {
            connected = null;
        }
    }

    public class Companies : CollectionBase
    {
        public Company this[int index]
        {
            get { return (Company)InnerList[index]; }
        }

        internal void Add(Company company)
        {
            InnerList.Add(company);
        }
    }

    public class Company
    {
        public string Name { get; private set; }

        internal bool OverrideCreditHolds { get; private set; }

        internal List<Customer> Customers { get; } = new List<Customer>();

        internal List<StockItem> StockItems { get; } = new List<StockItem>();

        internal static Company Read(XElement element)
        {
            Company company = new Company
            {
                Name = (string)element.Attribute("Name"),
                OverrideCreditHolds = (bool)element.Attribute("OverrideCreditHolds"),
            };
            company.Customers.AddRange(element.Elements("Customer").Select(c => new Customer
            {
                Reference = (string)c.Attribute("Reference"),
                Name = (string)c.Attribute("Name"),
                OnHold = (bool)c.Attribute("OnHold"),
            }));
            List<Warehouse> warehouses = element.Elements("Warehouse").Select(w => new Warehouse
            {
                Id = (int)w.Attribute("Id"),
                Name = (string)w.Attribute("Name"),
                IsStockWarehouse = (bool)w.Attribute("IsStockWarehouse"),
                UseForSalesTrading = (bool)w.Attribute("UseForSalesTrading"),
            }).ToList();
            foreach (XElement i in element.Elements("StockItem"))
            {
                StockItem item = new StockItem
                {
                    Code = (string)i.Attribute("Code"),
                    Name = (string)i.Attribute("Name"),
                    Units = ((string)i.Attribute("Units")).Split(',').ToList(),
                };
                item.Holdings.AddRange(i.Elements("Holding").Select(h => new WarehouseItem
                {
                    Item = item,
                    Warehouse = warehouses.Single(w => w.Id == (int)h.Attribute("Warehouse")),
                    FreeStock = (decimal)h.Attribute("FreeStock"),
                }));
                company.StockItems.Add(item);
            }
            return company;
        }
    }

    public class AllowableWarnings
    {
        private readonly List<KeyValuePair<object, Type>> allowed = new List<KeyValuePair<object, Type>>();

        public void Add(object document, Type exceptionType)
        {
            allowed.Add(new KeyValuePair<object, Type>(document, exceptionType));
        }

        internal bool Contains(object document, Type exceptionType)
        {
            return allowed.Any(a => ReferenceEquals(a.Key, document) && a.Value == exceptionType);
        }
    }
}
