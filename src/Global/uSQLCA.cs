/*
 * Wraps one SQL Server connection and the transaction begun on it at construction, so callers run
 * commands through SqlConn and SqlTran, then call Commit or Rollback before Dispose.
 */
using System;
using System.Web;
using System.Data.SqlClient;

namespace Frame.Global
{
    public class uSQLCA :IDisposable
    {
        protected SqlConnection mSc;
        public SqlConnection SqlConn
        {
            get { return mSc; }
        }

        protected SqlTransaction mTr;
        public SqlTransaction SqlTran
        {
            get { return mTr; }
        }

        public uSQLCA()
        {
            // Opening the connection and starting the transaction here means each instance holds
            // an open connection until Dispose.
            mSc = new SqlConnection(GlobalRunParms.PubdataConncetionString);
            mSc.Open();

            mTr = mSc.BeginTransaction();
        }

        public void Commit()
        {
            try
            {
                mTr.Commit();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void Rollback()
        {
            try
            {
                mTr.Rollback();
            }
            catch (Exception)
            {
                throw;
            }
        }

        #region IDisposable 成员

        public void Dispose()
        {
            // The transaction is disposed before the connection closes; disposing an uncommitted
            // SqlTransaction rolls it back.
            mTr.Dispose();
            mSc.Close();
            mSc.Dispose();
        }

        #endregion

    }
}
