// Stand-in for the DevExpress ASP.NET controls (DevExpress.Data.Linq): the LINQ data source.
// It raises Selecting and serves the QueryableSource the handler gives, else the table named
// by ContextTypeName and TableName; where EnableInsert, EnableUpdate or EnableDelete is set it
// saves the bound control's inserted, changed and deleted rows through that context.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data.Linq;
using System.Linq;
using System.Web.Compilation;
using System.Web.UI;

namespace DevExpress.Data.Linq
{
    public delegate void LinqServerModeDataSourceSelectEventHandler(object sender, LinqServerModeDataSourceSelectEventArgs e);

    /// <summary>
    /// 查询事件参数：处理者给出要提供的数据
    /// </summary>
    public class LinqServerModeDataSourceSelectEventArgs : EventArgs
    {
        public IQueryable QueryableSource { get; set; }
    }

    /// <summary>
    /// LINQ数据源
    /// </summary>
    public class LinqServerModeDataSource : DataSourceControl
    {
        private LinqServerModeDataSourceView mView;

        public string ContextTypeName { get; set; }
        public string TableName { get; set; }
        public bool EnableInsert { get; set; }
        public bool EnableUpdate { get; set; }
        public bool EnableDelete { get; set; }

        public event LinqServerModeDataSourceSelectEventHandler Selecting;

        internal IQueryable RaiseSelecting()
        {
            LinqServerModeDataSourceSelectEventArgs e = new LinqServerModeDataSourceSelectEventArgs();
            if (Selecting != null)
            {
                Selecting(this, e);
            }
            return e.QueryableSource;
        }

        /// <summary>
        /// 新建ContextTypeName的上下文，取出TableName表
        /// </summary>
        internal ITable Table(out DataContext context)
        {
            context = (DataContext)Activator.CreateInstance(BuildManager.GetType(ContextTypeName, true));
            return (ITable)context.GetType().GetProperty(TableName).GetValue(context, null);
        }

        protected override DataSourceView GetView(string viewName)
        {
            return mView ?? (mView = new LinqServerModeDataSourceView(this));
        }

        protected override ICollection GetViewNames()
        {
            return new[] { "DefaultView" };
        }
    }

    internal sealed class LinqServerModeDataSourceView : DataSourceView
    {
        private readonly LinqServerModeDataSource mOwner;

        public LinqServerModeDataSourceView(LinqServerModeDataSource owner)
            : base(owner, "DefaultView")
        {
            mOwner = owner;
        }

        public override bool CanInsert
        {
            get { return mOwner.EnableInsert; }
        }

        public override bool CanUpdate
        {
            get { return mOwner.EnableUpdate; }
        }

        public override bool CanDelete
        {
            get { return mOwner.EnableDelete; }
        }

        protected override IEnumerable ExecuteSelect(DataSourceSelectArguments arguments)
        {
            IQueryable source = mOwner.RaiseSelecting();
            if (source == null)
            {
                DataContext context;
                source = mOwner.Table(out context);
            }
            // In this stub, every row of the source is read into a list and the select arguments
            // are ignored, whereas the DevExpress LinqServerModeDataSource works in server mode,
            // leaving sorting, filtering and paging to the database.
            return source.Cast<object>().ToList();
        }

        private static void SetValues(object entity, IDictionary values)
        {
            foreach (DictionaryEntry value in values)
            {
                entity.GetType().GetProperty((string)value.Key).SetValue(entity, value.Value, null);
            }
        }

        /// <summary>
        /// 表中键值相同的实体
        /// </summary>
        private static object Find(ITable table, IDictionary keys)
        {
            return ((IEnumerable)table).Cast<object>().First(entity => keys.Cast<DictionaryEntry>().All(key =>
                Convert.ToString(entity.GetType().GetProperty((string)key.Key).GetValue(entity, null)) == Convert.ToString(key.Value)));
        }

        protected override int ExecuteInsert(IDictionary values)
        {
            if (!CanInsert)
            {
                throw new NotSupportedException("Inserting is not enabled.");
            }
            DataContext context;
            ITable table = mOwner.Table(out context);
            object entity = Activator.CreateInstance(table.ElementType);
            SetValues(entity, values);
            table.InsertOnSubmit(entity);
            context.SubmitChanges();
            return 1;
        }

        protected override int ExecuteUpdate(IDictionary keys, IDictionary values, IDictionary oldValues)
        {
            if (!CanUpdate)
            {
                throw new NotSupportedException("Updating is not enabled.");
            }
            DataContext context;
            ITable table = mOwner.Table(out context);
            SetValues(Find(table, keys), values);
            context.SubmitChanges();
            return 1;
        }

        protected override int ExecuteDelete(IDictionary keys, IDictionary oldValues)
        {
            if (!CanDelete)
            {
                throw new NotSupportedException("Deleting is not enabled.");
            }
            DataContext context;
            ITable table = mOwner.Table(out context);
            table.DeleteOnSubmit(Find(table, keys));
            context.SubmitChanges();
            return 1;
        }
    }
}
