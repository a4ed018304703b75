// Stand-in for the accounting system's SDK (Sage.Accounting.Stock and its views), which can't be
// had here: the stock items of the active company and where they are held.
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.ObjectStore;

namespace Sage.Accounting.Stock
{
    public enum WarehouseTypeEnum
    {
        WarehouseType_Stock,
    }

    public class Warehouse
    {
        public int Id { get; internal set; }

        public string Name { get; internal set; }

        public bool IsStockWarehouse { get; internal set; }

        public bool UseForSalesTrading { get; internal set; }
    }

    public class StockItem
    {
        public string Code { get; internal set; }

        public string Name { get; internal set; }

        /// <summary>Names of the units the item is sold in.</summary>
        public List<string> Units { get; internal set; }

        /// <summary>The warehouses that hold the item, with their free stock.</summary>
        public List<WarehouseItem> Holdings { get; } = new List<WarehouseItem>();
    }

    public class WarehouseItem
    {
        public StockItem Item { get; internal set; }

        public Warehouse Warehouse { get; internal set; }

        public decimal FreeStock { get; internal set; }
    }

    public class StockItems
    {
        /// <summary>The active company's stock item with that code, or null.</summary>
        public StockItem this[string code]
        {
            get { return Application.Connected.StockItems.FirstOrDefault(i => i.Code == code); }
        }
    }
}

namespace Sage.Accounting.Stock.Views
{
    public class StockItemWarehouseView
    {
        public WarehouseItem WarehouseItem { get; internal set; }
    }

    /// <summary>One row per stock item and warehouse holding of the active company.</summary>
    public class StockItemWarehouseViews
    {
        private List<StockItemWarehouseView> rows = new List<StockItemWarehouseView>();

        public Query Query { get; } = new Query();

        public bool IsEmpty
        {
            get { return rows.Count == 0; }
        }

        public StockItemWarehouseView First
        {
            get { return rows.FirstOrDefault(); }
        }

        /// <summary>Keeps the rows where every filter of the query holds.</summary>
        public void Find()
        {
            rows = Application.Connected.StockItems.SelectMany(i => i.Holdings)
                .Where(h => Query.Filters.All(f => Equals(Column(h, f.Column), f.Value)))
                .Select(h => new StockItemWarehouseView { WarehouseItem = h })
                .ToList();
        }

        private static object Column(WarehouseItem row, string column)
        {
            switch (column)
            {
                case "Item":
                    return row.Item;
                case "WarehouseTypeDbKey":
                    return row.Warehouse.IsStockWarehouse ? (object)WarehouseTypeEnum.WarehouseType_Stock : null;
                case "UseForSalesTrading":
                    return row.Warehouse.UseForSalesTrading;
                case "[Warehouse].Name":
                    return row.Warehouse.Name;
                default:
                    throw new ArgumentException("Unknown column: " + column);
            }
        }
    }
}
