namespace Ejemplo
{
  using System;
  using System.Data;
  using CM_EasyGestion;
  using LogicaDatosRecepcion;

  /// <summary>
  /// Ejemplo de uso de ADRecepcion y ADCDP: graba una recepcion, un proveedor, un articulo con su
  /// llamada al componente de pagos, y lee lo grabado. Las cadenas de conexion estan en App.config.
  /// </summary>
  public class Programa
  {
    public static void Main(string[] args)
    {
      ADRecepcion ad=new ADRecepcion("RECEPCION","EasyGestionEmpresarial");

      // 1. Recepcion: una cabecera y dos lineas de detalle con el siguiente id.
      int id=ad.SacarUltimoidRecibirCabecera();
      Console.WriteLine("SacarUltimoidRecibirCabecera: "+id);
      DataTable cabecera=ad.SacarRecibirCabecera("");
      DataTable detalle=ad.SacarRecibirDetalle("");
      // La consulta del detalle anade la columna descripcion, que no existe en la tabla.
      detalle.Columns.Remove("descripcion");
      cabecera.Rows.Add(id);
      detalle.Rows.Add(id,1);
      detalle.Rows.Add(id,2);
      Console.WriteLine("grabar(cabecera, detalle): "+ad.grabar(cabecera,detalle));
      Imprimir("SacarRecibirDetalle("+id+")",ad.SacarRecibirDetalle(id.ToString()));
      Imprimir("RM_RECIBIR_CABECERA "+id,ad.EjecutarSQL("SELECT * FROM RM_RECIBIR_CABECERA WHERE IDRECIBIR="+id,"RM_RECIBIR_CABECERA"));

      // 2. Proveedor: la clave lleva el id de la recepcion para no repetirse entre ejecuciones.
      DataTable proveedores=ad.EjecutarSQL("SELECT * FROM tbl_proveedores WHERE 1=0","tbl_proveedores");
      proveedores.Rows.Add("RUC","0990000"+id,"Proveedor "+id+" S.A.","Proveedor "+id,"0");
      Console.WriteLine("grabar(proveedores): "+ad.grabar(proveedores));
      Imprimir("Proveedores()",ad.Proveedores());

      // 3. Articulo en EasyGestionEmpresarial, ciudad en CDP y llamada al componente de pagos.
      DataTable articulos=ad.EjecutarSQL("SELECT * FROM tbl_articulos WHERE 1=0","tbl_articulos");
      DataRow articulo=articulos.NewRow();
      articulo["compania"]="01";
      articulo["codigo"]="ART"+id;
      articulo["descripcion"]="Articulo de ejemplo "+id;
      articulos.Rows.Add(articulo);
      DataSet bddEasy=new DataSet();
      bddEasy.Tables.Add(articulos);

      ADCDP cdp=new ADCDP("RECEPCION","CONEXIONBDDCDP");
      DataTable ciudades=cdp.EjecutarSQL("SELECT * FROM tbl_ciudad WHERE 1=0","tbl_ciudad");
      ciudades.Rows.Add("Ciudad "+id);
      DataSet bddCDP=new DataSet();
      bddCDP.Tables.Add(ciudades);

      string[] xml={"0990000"+id,"FACTURA","001-001-"+id.ToString("000000000"),"112.00"};
      Console.WriteLine("grabarconTR: "+ad.grabarconTR(bddEasy,bddCDP,xml,"127.0.0.1"));
      if (clsPagos.Llamadas.Count>0)
      {
        object[] argumentos=clsPagos.Llamadas[clsPagos.Llamadas.Count-1];
        Console.WriteLine("clsPagos: "+argumentos.Length+" argumentos, [4]="+argumentos[4]+", [5]="+argumentos[5]);
      }
      else
        Console.WriteLine("clsPagos: ninguna llamada");
      Imprimir("tbl_articulos ART"+id,ad.EjecutarSQL("SELECT compania,codigo,descripcion FROM tbl_articulos WHERE codigo='ART"+id+"'","tbl_articulos"));
      Imprimir("tbl_ciudad (CDP)",new ADCDP("RECEPCION","CONEXIONBDDCDP").EjecutarSQL("SELECT * FROM tbl_ciudad WHERE descripcion='Ciudad "+id+"'","tbl_ciudad"));
    }

    /// <summary>
    /// Escribe el numero de filas de la tabla y cada fila con sus valores separados por " | ".
    /// </summary>
    private static void Imprimir(string titulo, DataTable tabla)
    {
      if (tabla==null)
      {
        Console.WriteLine(titulo+": null");
        return;
      }
      Console.WriteLine(titulo+": "+tabla.Rows.Count+" filas");
      foreach (DataRow fila in tabla.Rows)
        Console.WriteLine("  "+string.Join(" | ",fila.ItemArray));
    }
  }
}
