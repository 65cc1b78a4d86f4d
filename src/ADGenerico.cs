namespace EasySoft.LogicaDatos
{
  using System;
  using System.Configuration;
  using System.Data;
  using System.Data.SqlClient;

  /// <summary>
  /// Clase base de acceso a datos. Cada objeto tiene una conexion propia, tomada de la cadena de
  /// conexion que lleva el nombre basedatos en el archivo de configuracion del programa, con
  /// aplicacion como nombre de la aplicacion.
  /// </summary>
  public class ADGenerico
  {
    private SqlConnection conexion;
    private SqlTransaction transaccion;
    private IDbCommand comandoSelect;

    public ADGenerico(string aplicacion, string basedatos)
    {
      SqlConnectionStringBuilder cadena=new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings[basedatos].ConnectionString);
      cadena.ApplicationName=aplicacion;
      conexion=new SqlConnection(cadena.ConnectionString);
    }

    /// <summary>
    /// Comando que ejecuta Recuperar.
    /// </summary>
    protected IDbCommand ComandoSelect
    {
      get { return comandoSelect; }
      set { comandoSelect=value; }
    }

    /// <summary>
    /// Crea un comando sobre la conexion del objeto, dentro de la transaccion abierta si la hay.
    /// </summary>
    protected IDbCommand CrearComando(string sentencia, CommandType tipo)
    {
      SqlCommand comando=new SqlCommand(sentencia,conexion);
      comando.CommandType=tipo;
      // Una transaccion confirmada o deshecha ya no tiene conexion.
      if (transaccion!=null && transaccion.Connection!=null)
        comando.Transaction=transaccion;
      return comando;
    }

    /// <summary>
    /// Llena la tabla con el resultado de ComandoSelect.
    /// </summary>
    protected void Recuperar(DataTable tabla)
    {
      SqlDataAdapter adaptador=new SqlDataAdapter((SqlCommand)ComandoSelect);
      adaptador.Fill(tabla);
    }

    /// <summary>
    /// Abre la conexion si esta cerrada y comienza una transaccion, que usan los comandos siguientes.
    /// La transaccion devuelta conserva su Connection despues de confirmarse o deshacerse, para que
    /// quien la termina pueda cerrarla.
    /// </summary>
    protected IDbTransaction CrearTransaccion()
    {
      if (conexion.State!=ConnectionState.Open)
        conexion.Open();
      transaccion=conexion.BeginTransaction();
      return new Transaccion(transaccion);
    }

    /// <summary>
    /// Una SqlTransaction terminada devuelve null en Connection; esta conserva la conexion. Deshacer
    /// una transaccion ya terminada no hace nada, asi que un catch puede deshacer lo que siga abierto.
    /// </summary>
    private class Transaccion : IDbTransaction
    {
      private SqlTransaction transaccion;
      private SqlConnection conexion;

      public Transaccion(SqlTransaction transaccion)
      {
        this.transaccion=transaccion;
        conexion=transaccion.Connection;
      }

      public IDbConnection Connection { get { return conexion; } }
      public IsolationLevel IsolationLevel { get { return transaccion.IsolationLevel; } }
      public void Commit() { transaccion.Commit(); }
      public void Rollback()
      {
        if (transaccion.Connection!=null)
          transaccion.Rollback();
      }
      public void Dispose() { transaccion.Dispose(); }
    }

    /// <summary>
    /// Graba las filas nuevas, cambiadas y borradas de la tabla en la tabla de la base de datos
    /// que lleva su TableName, dentro de la transaccion abierta si la hay.
    /// </summary>
    protected void Grabar(DataTable tabla)
    {
      SqlDataAdapter adaptador=new SqlDataAdapter((SqlCommand)CrearComando("SELECT * FROM "+tabla.TableName,CommandType.Text));
      // The builder gives the adapter the INSERT, UPDATE and DELETE of the table.
      new SqlCommandBuilder(adaptador);
      adaptador.Update(tabla);
    }

    /// <summary>
    /// Ejecuta el comando y devuelve las filas afectadas.
    /// </summary>
    protected int EjecutarNoQuery(IDbCommand comando)
    {
      return comando.ExecuteNonQuery();
    }
  }
}
