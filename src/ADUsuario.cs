/*
 * Reads user records through the base class's query pattern: each method builds a parameterized
 * text command, sets it as ComandoSelect, then calls Recuperar to fill a new named DataTable. Any
 * exception yields null, so callers must tell null (failure) from an empty table (no matching
 * rows).
 */
using System;
using System.Data;
using EasySoft.LogicaDatos;


namespace LogicaDatosRecepcion
{
    public class ADUsuario : ADGenerico
    {
        public ADUsuario(string aplicacion, string basedatos)
            : base(aplicacion, basedatos) { }


        
        public DataTable SacarPerfilUsuario(string usuario)
        {

            DataTable tbl = new DataTable("Atribuciones");

            try
            {
                // Only enabled rows for application RM are returned; NOLOCK reads can include
                // uncommitted data.
                string sentence = "SELECT * FROM dbo.Atribuciones WITH(NOLOCK) " +
                    "WHERE Aplicacion='RM' AND Habilitado=1 AND NombreCorto=@usuario";

                var comando = this.CrearComando(sentence, CommandType.Text);
                var parametro = comando.CreateParameter();
                parametro.ParameterName = "@usuario";
                // A null user is sent as DBNull, and under standard SQL null comparison
                // NombreCorto=NULL matches nothing, giving an empty table.
                parametro.Value = (object)usuario ?? DBNull.Value;
                comando.Parameters.Add(parametro);
                // Recuperar reads ComandoSelect, so it must be assigned before that call.
                this.ComandoSelect = comando;

                this.Recuperar(tbl);

                return tbl;
            }
            catch (Exception ex) { return null; }

        }

        public DataTable Usuario(string cedula)
        {

            DataTable tbl = new DataTable("usuarios");

            try
            {
                string sentence = "SELECT * FROM dbo.usuarios WHERE cedula=@cedula"; 

                var comando = this.CrearComando(sentence, CommandType.Text);
                var parametro = comando.CreateParameter();
                parametro.ParameterName = "@cedula";
                // Null is handled as in SacarPerfilUsuario.
                parametro.Value = (object)cedula ?? DBNull.Value;
                comando.Parameters.Add(parametro);
                this.ComandoSelect = comando;

                this.Recuperar(tbl);

                return tbl;
            }
            catch (Exception ex) { return null; }

        }

    }
}
