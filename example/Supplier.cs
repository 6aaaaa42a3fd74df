/*
 * Maps the ex_suppliers table to the Supplier entity for LINQ to SQL and exposes it through
 * ExampleDataContext, which opens on the public data connection string.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using Frame.Global;

namespace Example
{
    /// <summary>
    /// 供应商（LINQ to SQL实体）
    /// </summary>
    [Table(Name = "ex_suppliers")]
    public class Supplier
    {
        /// <summary>
        /// The database assigns id on insert, so a new Supplier's id stays 0 until LINQ to SQL
        /// reads it back after submitting.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int id { get; set; }

        [Column]
        public string name { get; set; }

        [Column]
        public string phone { get; set; }

        [Column]
        public decimal credit { get; set; }

        [Column]
        public bool active { get; set; }

        /// <summary>
        /// Nullable, so a supplier with no since date maps to null.
        /// </summary>
        [Column]
        public DateTime? since { get; set; }
    }

    /// <summary>
    /// 示例的LINQ上下文：供应商数据源的ContextTypeName
    /// </summary>
    public class ExampleDataContext : DataContext
    {
        public ExampleDataContext()
            : base(GlobalRunParms.PubdataConncetionString)
        {
        }

        public Table<Supplier> Suppliers
        {
            get { return GetTable<Supplier>(); }
        }
    }
}
