/*
 * Goods entry grid over ex_goods, built on SimpleInputPage. The page supplies the table, query,
 * key and session names and takes new IDs from the ex_goods counter row of ex_maxid. It fills the
 * kind combo column with fixed choices and defaults new quantities to 0. It refuses negative
 * quantities and the deletion of goods still in stock.
 */
using System;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.Data;
using Frame.Global;
using Frame.Pages;

namespace Example
{
    /// <summary>
    /// 商品录入：新商品的编号取自ex_maxid的计数行；数量不能为负，有库存的商品不能删除
    /// </summary>
    public class InputPage : SimpleInputPage
    {
        public InputPage()
        {
            // Sum columns qty and price, separated by a pipe; rows are counted by name.
            SInputGridSumColumn = "qty|price";
            SInputGridCountColunm = "name";
        }

        protected override string ActionID
        {
            get { return "102"; }
        }

        public override string SInputTableName
        {
            get { return "ex_goods"; }
        }

        public override string SInputQuerySQLString
        {
            get { return "select * from ex_goods"; }
        }

        public override string SInputGridKeyColumn
        {
            get { return "id"; }
        }

        public override string SInputSessionName
        {
            get { return "ex_input_goods"; }
        }

        public override string mMaxIDTableName
        {
            get { return "ex_maxid"; }
        }

        public override string mMaxIDItemName
        {
            get { return "ex_goods"; }
        }

        public override bool mIsID
        {
            get { return true; }
        }

        protected override void SQuerySetGridBeforeBind()
        {
            if (!IsPostBack)
            {
                // Filled only on the first request; texts and values pair up by position, so kind
                // 1 shows as 食品.
                SQueryPolutateComboBoxColumn("kind", new[] { "食品", "文具" }, new[] { "1", "2" });
            }
        }

        protected override void gridView_CellEditorInitializeBase(object sender, ASPxGridViewEditorEventArgs e)
        {
            // 新商品的数量默认为0
            if (e.Column.FieldName == "qty" && e.Value == null)
            {
                e.Editor.Value = 0;
            }
        }

        protected override bool gridView_BeforeRowInserting(ASPxDataInsertingEventArgs e)
        {
            // Convert.ToInt32 turns a missing qty into 0, which passes; text that isn't a number
            // throws.
            return Convert.ToInt32(e.NewValues["qty"]) >= 0;
        }

        protected override bool gridView_BeforeRowUpdating(ASPxDataUpdatingEventArgs e)
        {
            return Convert.ToInt32(e.NewValues["qty"]) >= 0;
        }

        protected override bool gridView_BeforeRowDeleting(ASPxDataDeletingEventArgs e)
        {
            // Checks the stored value, not an edited one: a row with qty 5 can't be deleted until
            // it has been updated to 0.
            return Convert.ToInt32(e.Values["qty"]) == 0;
        }

        protected void InStockButton_Click(object sender, EventArgs e)
        {
            // Reloads the grid with only goods whose qty is above 0, under the same table name.
            Refresh(new uDataSet("select * from ex_goods where qty > 0", SInputTableName));
        }
    }
}
