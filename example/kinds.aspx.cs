/*
 * Category grid over ex_kinds on SimpleInputPage. IDs come from the id increment column instead of
 * a counter table, and editing happens in a popup form. Every insert, update and delete is
 * accepted.
 */
using DevExpress.Web.Data;
using Frame.Global;
using Frame.Pages;

namespace Example
{
    /// <summary>
    /// 商品类别：编号自增；弹出窗口编辑，命令列由GlobalFunctions.SetGridView加上
    /// </summary>
    public class KindsPage : SimpleInputPage
    {
        public KindsPage()
        {
            SInputIsAddCommandColumn = false;
            SInputIsPopupEditForm = true;
            SInputIncrementColumn = "id";
        }

        protected override string ActionID
        {
            get { return "103"; }
        }

        public override string SInputTableName
        {
            get { return "ex_kinds"; }
        }

        public override string SInputQuerySQLString
        {
            get { return "select * from ex_kinds"; }
        }

        public override string SInputGridKeyColumn
        {
            get { return "id"; }
        }

        public override string SInputSessionName
        {
            get { return "ex_input_kinds"; }
        }

        public override string mMaxIDTableName
        {
            // Empty counter names and mIsID false go with the increment column set in the
            // constructor.
            get { return ""; }
        }

        public override string mMaxIDItemName
        {
            get { return ""; }
        }

        public override bool mIsID
        {
            get { return false; }
        }

        protected override void SQuerySetGridBeforeBind()
        {
            // Called on every bind, postbacks included, unlike the first-request-only setup in
            // InputPage.
            GlobalFunctions.SetGridView(gridView, true);
        }

        protected override bool gridView_BeforeRowInserting(ASPxDataInsertingEventArgs e)
        {
            // No checks here: each Before hook returns true.
            return true;
        }

        protected override bool gridView_BeforeRowUpdating(ASPxDataUpdatingEventArgs e)
        {
            return true;
        }

        protected override bool gridView_BeforeRowDeleting(ASPxDataDeletingEventArgs e)
        {
            return true;
        }
    }
}
