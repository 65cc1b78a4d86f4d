using System;
using System.Data;
using EasySoft.LogicaDatos;


namespace LogicaDatosRecepcion
{
    /// <summary>
    /// Data access for free-form queries and for saving a whole DataSet inside one transaction.
    /// </summary>
    public class ADCDP : ADGenerico
    {
        public ADCDP(string aplicacion, string basedatos)
            : base(aplicacion, basedatos) { }


        
        /// <summary>
        /// Returns null, not an empty table, when the query fails, so callers must check for null.
        /// </summary>
        public DataTable EjecutarSQL(string sentence, string tabla)
        {
            DataTable tbl = new DataTable(tabla);

            try
            {
                this.ComandoSelect = this.CrearComando(sentence, CommandType.Text);

                this.Recuperar(tbl);

                return tbl;
            }
            catch (Exception ex) { return null; }
        }

        /// <summary>
        /// Returns true only after every table saved and the transaction committed; the connection
        /// is closed either way.
        /// </summary>
        public bool grabar(DataSet obj)
        {
            IDbTransaction tr = this.CrearTransaccion();
            
            try
            {
                foreach (DataTable tabla in obj.Tables)
                    this.Grabar(tabla);
                tr.Commit();
                return true;
            }
            catch (Exception)
            {
                // Any failure on any table undoes the tables already saved.
                if (tr != null) tr.Rollback();
                return false;
            }
            finally
            {
                if (tr != null)
                {
                    if (tr.Connection != null) tr.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Leaves the transaction open, uncommitted and with its connection unclosed, for the
        /// caller to commit or roll back; null means a table failed to save, and then the
        /// transaction is rolled back and its connection closed here.
        /// </summary>
        public IDbTransaction grabarcnTR(DataSet obj)
        {
            IDbTransaction tr = this.CrearTransaccion();

            try
            {
                for (int i = 0; i < obj.Tables.Count; i++)
                {
                    this.Grabar(obj.Tables[i]);
                }
                return tr;
            }
            
            catch (Exception)
            {
                // The caller gets no transaction to roll back, so it is rolled back and closed here.
                tr.Rollback();
                tr.Connection.Close();
                return null;
            }
        }

    }
}
