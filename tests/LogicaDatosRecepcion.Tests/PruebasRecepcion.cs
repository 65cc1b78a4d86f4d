/*
 * Runs through ADRecepcion job by job: suppliers and purchase orders, hangars and shifts, invoices
 * and returns, articles and barcodes, receiving records, inventory movements, offices and
 * warehouses, the save overloads, the payments component and free queries. Each test seeds rows
 * with Insertar, builds a fresh ADRecepcion and compares sorted columns or row counts against that
 * seed. Many expected numbers are therefore derived from the seed: next ids are one past the
 * highest seeded, and totals are sums of seeded values. Saves are confirmed afterwards with
 * Contar, and calls to the payments component are read back from clsPagos.Llamadas.
 */
namespace LogicaDatosRecepcion.Tests
{
  using System;
  using System.Data;
  using System.Linq;
  using CM_EasyGestion;
  using Xunit;
  using static Datos;

  /// <summary>
  /// One test for each job of ADRecepcion, through its public methods as a program calls them.
  /// </summary>
  [Collection("BaseDatos")]
  public class PruebasRecepcion
  {
    [Fact]
    public void ProveedoresYOrdenesDeCompra()
    {
      // The padded names show which queries trim: Proveedores returns them trimmed, while BuscarOC
      // keeps the trailing space.
      Insertar("tbl_proveedores","tipo_idproveedor,numero_idproveedor,nombre_razon,nombre_comercial,contribuyente_especial",
        F("R","0991"," Razon Uno ","Comercial Uno ","0"));
      Insertar("tbl_articulos","compania,codigo,descripcion,linea,valor_pos",F("C1","A11","Arroz",1,10));
      Insertar("tbl_ordencompra","numero_orden_compra,tipo,tipo_idproveedor,numero_idproveedor,estado,total",
        F("OC1","OC","R","0991","ENVIADA",100),F("OC2","OC","R","0991","COMPLETA",50));
      Insertar("tbl_ordencompra_detalle","id_orden_compra_detalle,numero_orden_compra,tipo,codigo_producto",
        F(11,"OC1","OC","A11"),F(12,"OC2","OC","A11"),F(13,"OC2","OC","A11"));
      // G1 and G2 share MbAuxRut but differ in MbAuxRdv padding, issue date (today against
      // yesterday) and totals. BuscarOC is expected to return only G1.
      Insertar("[Ordenes de Compra - Cabeceras]","GcOcoFol,GcOcoFecEm,MbAuxRut,MbAuxRdv,MbAuxRex,Num_Art,GcOcoTotNe,GcOcoTotAf,GcOcoTotEx,GcOcoTotIv,GcOcoTotOt",
        F("G1",DateTime.Today,"099"," 1 ","",3,10,20,0,2.5,0),F("G2",DateTime.Today.AddDays(-1),"099","1","",1,1,1,1,1,1));
      ADRecepcion ad=Recepcion();

      DataTable t=ad.Proveedores();
      Assert.Contains(t.Select(),r => r["nombre_comercial"].Equals("[TODOS]"));
      Assert.Contains(t.Select(),r => r["nombre_comercial"].Equals("Comercial Uno") && r["nombre_razon"].Equals("Razon Uno"));
      t=ad.BuscarOC("0991","");
      Assert.Equal(new[]{"G1"},Columna(t,"numero_orden_compra"));
      // 32.5 is the sum of G1's five totals: 10 + 20 + 0 + 2.5 + 0.
      Assert.Equal(32.5,Convert.ToDouble(t.Rows[0]["valor_total"]));
      Assert.Equal("Comercial Uno ",t.Rows[0]["nombre_proveedor"]);
      t=ad.BuscarOCEas("0991","");
      // BuscarOCEas expects only OC2, whose state is COMPLETA; OC1 is ENVIADA.
      Assert.Equal(new[]{"OC2"},Columna(t,"numero_orden_compra"));
      // OC2 has two detail rows, 12 and 13, which gives 2 articles.
      Assert.Equal(2L,Convert.ToInt64(t.Rows[0]["cantidad_articulos"]));
      // The header query goes the other way: OC1 (ENVIADA) is found and OC2 (COMPLETA) is not.
      Assert.Single(ad.sacarOrdenCompraCab("OC1").Rows);
      Assert.Empty(ad.sacarOrdenCompraCab("OC2").Rows);
      t=ad.sacarOrdenCompraDet("OC1");
      // The description comes from tbl_articulos through code A11.
      Assert.Equal(new[]{"Arroz"},Columna(t,"descripcion"));
    }

    [Fact]
    public void HangaresDocumentosYTurnos()
    {
      Insertar("TBL_HANGARES","HANGAR,LOCALIZACION,DESCRIPCION,ESTADO",F("H1","Norte","Hangar uno","A"),F("H2","Sur","Hangar dos","I"));
      Insertar("TBL_TIPO_DOCUMENTO","TIPO_DOCUMENTO,DESCRIPCION",F("OC","Orden de compra"),F("FA","Factura"));
      Insertar("TBL_TURNOSBC","NUMERO_TURNO,FECHA_LLEGADA,HORA_LLEGADA,HORA_SALIDA,HANGAR,ESTADO",
        F("T2",new DateTime(2024,5,2),"08:00","09:00","H1","ASIGNADO"));
      Insertar("TBL_TURNODETALLE","NUMERO_TURNO,TIPO_DOCUMENTO,NUMERO_ORDEN_COMPRA,NUMERO_ID_PROVEEDOR,NOMBRE_PROVEEDOR,CANTIDAD_ARTICULOS,VALOR_TOTAL,ESTADO",
        F("T2","OC","OC9","0992","Proveedor dos",3,30,"ASIGNADO"));
      ADRecepcion ad=Recepcion();

      Assert.Equal(new[]{"H1","[TODOS]"},Columna(ad.Hangar("H1","",""),"HANGAR"));
      Assert.Equal(new[]{"H1","[TODOS]"},Columna(ad.Hangar("","S","A"),"HANGAR"));
      // A row with an empty code sorts first in both results. With no filter FA appears and OC
      // does not; with "S" and "OC" only OC appears.
      Assert.Equal(new[]{"","FA"},Columna(ad.Documetos("",""),"TIPO_DOCUMENTO"));
      Assert.Equal(new[]{"","OC"},Columna(ad.Documetos("S","OC"),"TIPO_DOCUMENTO"));
      Assert.Contains("T2",Columna(ad.TodosLosTurnos(),"NUMERO_TURNO"));
      Assert.Equal(new[]{"OC9"},Columna(ad.Turno("T2"),"numero_orden_compra"));
      // The window from 2024/05/01 to 2024/05/03 brackets T2's arrival on 2024-05-02, and every
      // other argument matches T2's header or detail. The date comes back as text in the form
      // yyyy/MM/dd.
      DataTable t=ad.Turno("0992","OC","OC9","2024/05/01","2024/05/03","H1","T2","ASIGNADO");
      Assert.Equal(new[]{"2024/05/02"},Columna(t,"fecha_llegada"));
      Assert.Equal("08:00",t.Rows[0]["horainicio"]);
    }

    [Fact]
    public void FacturasDevolucionesYPagos()
    {
      Insertar("tbl_articulos","compania,codigo,descripcion,linea,valor_pos",F("C3","A31"," Aceite ",1,10));
      // Invoice F-100 (number 100) has two returns pointing at it: D-9 on 2024-01-02 and D-7 on
      // 2024-01-03.
      Insertar("tbl_maestrofact","Compania,Sucursal,Oficina,idbodega,EstacionId,tipo_documento,numero_factura,Serie_Factura,fecha_factura,numero_devolucion,estatus",
        F("C3","S3","O3","B3","E3","F",100,"F-100",new DateTime(2024,1,1),null,"A"),
        F("C3","S3","O3","B3","E3","D",9,"D-9",new DateTime(2024,1,2),100,"A"),
        F("C3","S3","O3","B3","E3","D",7,"D-7",new DateTime(2024,1,3),100,"A"));
      // Only D-9 has a detail line, and it returns 3 of the 25 units of A31.
      Insertar("tbl_detallefact","Compania,tipo_documento,numero_factura,codigo_producto,secuencial,cantidad,Serie_Factura",
        F("C3","F",100,"A31",1,25,"F-100"),F("C3","D",9,"A31",1,3,"D-9"));
      Insertar("tbl_detallecanc","serie_factura",F("F-100"));
      Insertar("tbl_desglosecanc","num_transcanc,Serie_Factura",F(70,"F-100"));
      Insertar("tbl_clientes","numero_idcliente",F("CL3"));
      Insertar("tbl_direcciones","numero_idcliente,direccion",F("CL3","Av. Tres"));
      Insertar("tbl_tarjetas","tarjeta",F("VISA"));
      Insertar("tbl_formapago","forma_pago",F("EF"));
      ADRecepcion ad=Recepcion();

      Assert.Single(ad.SacarFacturaCab("F-100","F").Rows);
      // 25 sold, 3 already returned: 22 left, 2 packs of 10 and 2 units.
      DataRow r=ad.SacarFacturaDet("F-100").Rows[0];
      // 22 is the 25 sold on F-100 minus the 3 returned on D-9.
      Assert.Equal(22.0,Convert.ToDouble(r["cantidad"]));
      Assert.Equal(2L,Convert.ToInt64(r["entero"]));
      Assert.Equal(2.0,Convert.ToDouble(r["fraccion"]));
      // The description was seeded as " Aceite " and must come back trimmed.
      Assert.Equal("Aceite",r["descripcionart"]);
      Assert.Single(ad.SacarDetallecanc("F-100").Rows);
      Assert.Single(ad.SacarDesglosecanc("F-100").Rows);
      Assert.Equal(new[]{"Av. Tres"},Columna(ad.SacarCliente("CL3"),"direccion"));
      Assert.Single(ad.tarjeta("VISA").Rows);
      Assert.Single(ad.formaspagos("EF").Rows);
      // Only the latest return date counts: D-7 of 2024-01-03, not D-9.
      Assert.Equal("8",ad.SacarSiguienteidDev("O3","C3","S3","E3","B3"));
      // 71 is one past 70, the only num_transcanc seeded.
      Assert.Equal("71",ad.SacarSiguienteidDesgCanc());
    }

    [Fact]
    public void ArticulosCodigosDeBarraYExistencias()
    {
      Insertar("tbl_clases","clase,descripcion",F("K4"," Granos "));
      Insertar("tbl_lineas","clase,linea,descripcion",F("K4",7," Arroces "));
      Insertar("tbl_articulos","compania,codigo,descripcion,clase,linea,valor_pos,iva,existencias,es_kit,pertenece_kit",
        F("C4","A41","Arroz largo ","K4",7,12,"S",30,"N","N"),F("C4","A42","Kit arroz","K4",7,1,"S",5,"S","N"),
        F("C4","A43","Arroz del kit","K4",7,1,"S",2,"N","S"),F("C4","A44","Sin linea","K4",0,1,"S",0,"N","N"));
      Insertar("tbl_articulos_codigosbarra","codigo,codigo_barra,es_caja",F("A41","7861","N"),F("A41","7862","S"));
      Insertar("tbl_articulo_kit","Compania,cod_kit,codigo",F("C4","A42","A43"));
      Insertar("tbl_bodegaproducto","compania,sucursal,oficina,idbodega,codigo,estado",F("C4","S4","O4","B4","A41","A"),F("C4","S4","O4","B4","A42","I"));
      ADRecepcion ad=Recepcion();

      // Clases and Lineas both put a "-1" row ahead of the real entries. Clases("") still yields
      // the trimmed " Granos ".
      Assert.Equal(new[]{"-1","K4"},Columna(ad.Clases("K4"),"clase"));
      Assert.Contains("Granos",Columna(ad.Clases(""),"descripcion"));
      Assert.Equal(new[]{"-1","7"},Columna(ad.Lineas("K4"),"linea"));
      // Only barcode 7862 has es_caja "S", and an empty flag returns both of A41's codes.
      Assert.Equal(new[]{"7862"},Columna(ad.CodigoBarrasArticulos("A41","S"),"codigo_barra"));
      Assert.Equal(2,ad.CodigoBarrasArticulos("A41","").Rows.Count);
      // The one-argument overload goes from a barcode back to its article code.
      Assert.Equal(new[]{"A41"},Columna(ad.CodigoBarrasArticulos("7861"),"codigo"));
      Assert.Equal(new[]{"Arroz del kit","Arroz largo"},Columna(ad.SacarArticulos("Arroz","","K4","7",false),"descripcion"));
      // With true as the last argument, the call returns A42, the only kit.
      Assert.Equal(new[]{"A42"},Columna(ad.SacarArticulos("","","","",true),"codigo"));
      Assert.Equal(new[]{"A41","A42","A43"},Columna(ad.SacarArticulosB("C4"),"codigo"));
      DataTable t=ad.sacarArticulosKit("C4","A42");
      Assert.Equal(new[]{"A43"},Columna(t,"codigo"));
      // The stock of 2 is A43's seeded existencias.
      Assert.Equal(2.0,Convert.ToDouble(t.Rows[0]["stock"]));
      Assert.Single(ad.sacarArticulosNoKit("A41").Rows);
      // A42 is a kit, so sacarArticulosNoKit finds nothing for it.
      Assert.Empty(ad.sacarArticulosNoKit("A42").Rows);
      Assert.Equal(new[]{"A41","A44"},Columna(ad.sacarArticulos("C4","A41,A44"),"codigo"));
      Assert.Equal(new[]{"A41"},Columna(ad.SacarArticulosExistentes("C4","A41"),"codigo"));
      Assert.Equal(new[]{"A41"},Columna(ad.ObtenerArticulosBodegaProductos("B4","O4","S4","A41"),"codigo"));
      // "''" as the code returns both warehouse products, including A42, which is in state I. A
      // single code narrows the result to that product.
      Assert.Equal(new[]{"A41","A42"},Columna(ad.sacarBodegaProducto("C4","S4","O4","B4","''"),"codigo"));
      Assert.Equal(new[]{"A42"},Columna(ad.sacarBodegaProducto("C4","S4","O4","B4","A42"),"codigo"));
    }

    [Fact]
    public void RegistrosDeRecepcion()
    {
      Insertar("tbl_ambiente","ambiente",F("PRUEBAS"));
      ADRecepcion ad=Recepcion();
      // The value is the next free header id, and it rises by one once this record is saved.
      int id=ad.SacarUltimoidRecibirCabecera();
      // An empty id gives a table with no rows but with all its columns, which serves as the
      // template for the new header.
      DataTable cab=ad.SacarRecibirCabecera("");
      Assert.Empty(cab.Rows);
      cab.Rows.Add(id);
      DataTable det=ad.SacarRecibirDetalle("");
      det.Columns.Remove("descripcion");
      det.Rows.Add(id,1);
      det.Rows.Add(id,2);
      Assert.True(ad.grabar(cab,det));
      Assert.Equal(id+1,ad.SacarUltimoidRecibirCabecera());
      Assert.Equal(new[]{"1","2"},Columna(ad.SacarRecibirDetalle(id.ToString()),"IDRECIBIRDETALLE"));
      Assert.Equal(new[]{"PRUEBAS"},Columna(ad.SacarAmbiente(),"ambiente"));

      // F1 has two detail invoices, one PENDIENTE and one RECIBIDO. cambio asks for both to move
      // to F2.
      Insertar("RM_RECIBIR_DETALLE_FACTURA","IDRECIBIR,IDRECIBIRDETALLE,NUM_FACT,ESTADO",F(id,1,"F1","PENDIENTE"),F(id,2,"F1","RECIBIDO"));
      DataTable cambio=new DataTable();
      cambio.Columns.Add("IDRECIBIR");
      cambio.Columns.Add("IDRECIBIRDETALLE");
      cambio.Columns.Add("FACTANTERIOR");
      cambio.Columns.Add("FACTACTUAL");
      cambio.Rows.Add(id,1,"F1","F2");
      cambio.Rows.Add(id,2,"F1","F2");
      Assert.True(ad.guardarCambioFact(cambio));
      // Only the PENDIENTE line changes.
      Assert.Equal(1L,Contar("RM_RECIBIR_DETALLE_FACTURA","NUM_FACT","F2"));
    }

    [Fact]
    public void MovimientosDeInventario()
    {
      Insertar("tbl_tipomov","TIPO_MOV,DESCRIPCION,ESTADO",F("EN","Entrada","ACTIVO"),F("SA","Salida","INACTIVO"));
      Insertar("tbl_tipocausa","TIPO_CAUSA,DESCRIPCION,abreviatura,estado",F("CO","Compra","CMP","ACTIVO"),F("DV","Devolucion","DEV","INACTIVO"));
      Insertar("tbl_tipomovcausa","TIPO_MOV,TIPO_CAUSA",F("EN","CO"),F("EN","DV"));
      Insertar("tbl_articulos","compania,codigo,descripcion,linea",F("C6","P6","Producto seis",1));
      ADRecepcion ad=Recepcion();
      DataTable mov=ad.movInvent();
      Assert.Empty(mov.Rows);
      // P6 in B6 gets two entries: sequence 1 on 2024-02-01 and sequence 2 on 2024-02-05, each
      // with its master row.
      mov.Rows.Add("C6","S6","O6","B6",1,"P6",new DateTime(2024,2,1),"EN","CO",1,"ACTIVO");
      mov.Rows.Add("C6","S6","O6","B6",2,"P6",new DateTime(2024,2,5),"EN","CO",2,"ACTIVO");
      DataTable maestro=ad.maestroMovInvent();
      maestro.Rows.Add("C6","S6","O6","EN",1);
      maestro.Rows.Add("C6","S6","O6","EN",2);
      Assert.True(ad.grabar(mov,maestro));

      DataTable t=ad.SacarKardexArt("P6","O6","B6","C6","S6");
      // The kardex shows only sequence 2, the later movement.
      Assert.Equal(new[]{"2"},Columna(t,"NumeroSecuencialMovimiento"));
      Assert.Single(ad.SacarKardexMov("EN").Rows);
      Assert.Single(ad.SacarKardexCaus("CO").Rows);
      t=ad.SacarMovimentoKardex("C6","S6","O6","B6","EN","2024/02/01","2024/02/03","P6");
      // A range ending on 2024/02/03 keeps only the first movement. Its movement and cause names
      // are joined in from the type tables.
      Assert.Equal(new[]{"1"},Columna(t,"NumeroSecuencialMovimiento"));
      Assert.Equal("Entrada",t.Rows[0]["descripmov"]);
      Assert.Equal("Compra",t.Rows[0]["descripcau"]);
      // Both next numbers are one past 2, the highest saved.
      Assert.Equal(3L,ad.SacarSecuenciaMovInvent("C6","S6","O6","B6"));
      Assert.Equal(3L,ad.SacarNumMaestroMovInvent("C6","S6","O6","B6","EN"));
      // The filters are code, description fragment and abbreviation, and the second call finds DV
      // even though it is INACTIVO.
      Assert.Equal(new[]{"CO"},Columna(ad.sacarcausas("","Com",""),"TIPO_CAUSA"));
      Assert.Equal(new[]{"DV"},Columna(ad.sacarcausas("DV","","DEV"),"TIPO_CAUSA"));
      // EN links to both CO and DV, but only the active CO is expected.
      Assert.Equal(new[]{"CO"},Columna(ad.sacarcausas("EN"),"TIPO_CAUSA"));
      // The description search finds the inactive SA, while an empty code on its own lists only
      // the active EN.
      Assert.Equal(new[]{"SA"},Columna(ad.sacarMovimientos("","Sal"),"TIPO_MOV"));
      Assert.Equal(new[]{"EN"},Columna(ad.sacarMovimientos(""),"TIPO_MOV"));
      Assert.Equal(new[]{"False"},Columna(ad.SacarMovimientosChbox("EN"),"seleccionado"));
      // CO is linked to EN, whose description is Entrada.
      Assert.Equal(new[]{"Entrada"},Columna(ad.sacarMotivomov("CO"),"DESCRIPCION"));
    }

    [Fact]
    public void SucursalesOficinasYBodegas()
    {
      Insertar("VSucursal","Sucursal,Nombre",F("S7","Sucursal siete"),F("TOT","Todas"));
      Insertar("VOficina","Compania,Sucursal,Oficina,idbodega,Nombre,estado",
        F("C7","S7","O71","B71","Oficina uno","A"),F("C7","S7","O72","B72","Oficina dos","A"),F("C7","S7","TOT","B7","Todas","A"));
      Insertar("VBODEGAS","compania,sucursal,Oficina,idbodega,Nombre",F("C7","S7","O71","B71","Bodega uno"));
      Insertar("RM_OFICINADEV","bodegadev,descripcion",F("O71","Devoluciones"));
      ADRecepcion ad=Recepcion();

      string[] sucursales=Columna(ad.SacarSucursales(),"Sucursal");
      Assert.Contains("S7",sucursales);
      // The "TOT" branch is kept out of the branch list.
      Assert.DoesNotContain("TOT",sucursales);
      // "O7%" is used as a LIKE pattern, so O71 and O72 match and TOT does not.
      Assert.Equal(new[]{"O71","O72"},Columna(ad.SacarOficinasTOD("O7%"),"Oficina"));
      // The code joins company, branch, office and warehouse with "|".
      Assert.Equal(new[]{"C7|S7|O71|B71"},Columna(ad.SacarBodegasTOD("O71"),"codigo"));
      // O72, named in the last argument, is left out, and TOT is not listed either, which leaves
      // O71.
      DataTable t=ad.SacarOficinas("S7","Oficina","O71,O72,TOT","O72");
      Assert.Equal(new[]{"O71"},Columna(t,"Oficina"));
      Assert.Equal("False",t.Rows[0]["sel"]);
      Assert.Equal(new[]{"O71"},Columna(ad.SacarOficinas("S7","O71","B71"),"Oficina"));
      Assert.Equal(new[]{"Devoluciones"},Columna(ad.SacarOficinasDev("O71"),"descripcion"));
    }

    [Fact]
    public void GrabarEnUnaTransaccion()
    {
      ADRecepcion ad=Recepcion();
      Func<int,DataTable> cab=id => Filas("RM_RECIBIR_CABECERA","IDRECIBIR",F(id));
      Func<int,DataTable> det=id => Filas("RM_RECIBIR_DETALLE","IDRECIBIR,IDRECIBIRDETALLE",F(id,1));
      Func<int,DataSet> fact=id => Conjunto(Filas("RM_RECIBIR_DETALLE_FACTURA","IDRECIBIR,IDRECIBIRDETALLE,NUM_FACT",F(id,1,"F")));

      // Each call uses its own overload and its own id between 801 and 809. The counts further
      // down check where each save landed.
      Assert.True(ad.grabar(cab(801)));
      // 802 saves only an invoice-detail set, so it is missing from the header count below.
      Assert.True(ad.grabar(fact(802)));
      Assert.True(ad.grabar(cab(803),fact(803)));
      Assert.True(ad.grabar(cab(804),det(804),fact(804)));
      Assert.True(ad.grabar(cab(805),det(805)));
      // The caller's transaction, from another object on another database.
      IDbTransaction otra=new ADTransporte("RECEPCION",Otra).grabarubiart(Filas(Otra,"UBICACION","PR_COD,UB_DETAL",F("U806","A")));
      // otra is a pending transaction on TRANSPORTE from another object. Its U806 row is counted
      // afterwards, so this call must leave it committed.
      Assert.True(ad.grabar(cab(806),det(806),otra,fact(806)));
      Assert.True(ad.grabar(cab(807),det(807),fact(807).Tables[0]));
      Assert.True(ad.grabarconTR(cab(808)));
      Assert.True(ad.grabarsinTR(cab(809)));
      // The call saves order P8 of type TM with one detail line, plus article A81; the warehouse
      // table has no rows.
      Assert.True(ad.grabarPedidosTiniValdaLor(
        Conjunto(Filas("tbl_ordencompra","numero_orden_compra,tipo,estado",F("P8","TM","INCOMPLETA")),
          Filas("tbl_ordencompra_detalle","id_orden_compra_detalle,numero_orden_compra,tipo",F(801,"P8","TM"))),
        Conjunto(Filas("tbl_articulos","compania,codigo",F("C8","A81")),Filas("tbl_bodegaproducto","compania",new object[0][]))));

      foreach (int id in new[]{801,803,804,805,806,807,808,809})
        Assert.Equal(1L,Contar("RM_RECIBIR_CABECERA","IDRECIBIR",id));
      foreach (int id in new[]{802,803,804,806,807})
        Assert.Equal(1L,Contar("RM_RECIBIR_DETALLE_FACTURA","IDRECIBIR",id));
      Assert.Equal(1L,Contar("UBICACION","PR_COD","U806",Otra));
      Assert.Equal(1L,Contar("tbl_ordencompra_detalle","numero_orden_compra","P8"));
      Assert.Equal(1L,Contar("tbl_articulos","codigo","A81"));

      // A changed row and a deleted one are saved too.
      DataTable t=ad.EjecutarSQL("SELECT * FROM RM_RECIBIR_DETALLE_FACTURA","RM_RECIBIR_DETALLE_FACTURA");
      foreach (DataRow r in t.Rows)
        if (r["IDRECIBIR"].Equals(802)) r["NUM_FACT"]="G";
        else if (r["IDRECIBIR"].Equals(803)) r.Delete();
      // With a single table, grabar must also write the update to 802 and the deletion of 803.
      Assert.True(ad.grabar(t));
      Assert.Equal(1L,Contar("RM_RECIBIR_DETALLE_FACTURA","NUM_FACT","G"));
      Assert.Equal(0L,Contar("RM_RECIBIR_DETALLE_FACTURA","IDRECIBIR",803));
    }

    [Fact]
    public void GrabarConCdpYComponenteDePagos()
    {
      ADRecepcion ad=Recepcion();
      string[] xml={"a","b","c","d","e"};
      // Taking the count first lets the test read back only the call this save makes.
      int antes=clsPagos.Llamadas.Count;
      Assert.True(ad.grabarconTR(Conjunto(Filas("tbl_articulos","compania,codigo",F("C9","A91"))),
        Conjunto(Filas(Cdp,"tbl_ciudad","descripcion",F("Ciudad 91"))),xml,"127.0.0.1"));
      object[] argumentos=clsPagos.Llamadas[antes];
      Assert.Equal(51,argumentos.Length);
      // The expected first eight arguments are the first four strings, false, "N", the fifth
      // string and an empty string.
      Assert.Equal(new object[]{"a","b","c","d",false,"N","e",""},argumentos.Take(8).ToArray());
      Assert.Equal(1L,Contar("tbl_articulos","codigo","A91"));
      Assert.Equal(1L,Contar("tbl_ciudad","descripcion","Ciudad 91",Cdp));

      IDbTransaction otra=new ADTransporte("RECEPCION",Otra).grabarubiart(Filas(Otra,"UBICACION","PR_COD,UB_DETAL",F("U92","A")));
      Assert.True(ad.grabarconTRCDPATR(Conjunto(Filas("tbl_articulos","compania,codigo",F("C9","A92"))),
        Conjunto(Filas(Cdp,"tbl_ciudad","descripcion",F("Ciudad 92"))),otra,xml,"127.0.0.1"));
      Assert.Equal(1L,Contar("tbl_articulos","codigo","A92"));
      Assert.Equal(1L,Contar("tbl_ciudad","descripcion","Ciudad 92",Cdp));
      Assert.Equal(1L,Contar("UBICACION","PR_COD","U92",Otra));
      // For the same input, GrabarXML returns "0001".
      Assert.Equal("0001",ad.GrabarXML(xml,"127.0.0.1"));
    }

    [Fact]
    public void PedidosPuntuales()
    {
      Insertar("tbl_ordencompra","numero_orden_compra,tipo,estado",F("9000500","TA","ENVIADA"),F("TM1","TM","INCOMPLETA"));
      Insertar("tbl_ordencompra_detalle","id_orden_compra_detalle,numero_orden_compra,tipo",F(9000,"TM1","TM"));
      ADRecepcion ad=Recepcion();

      // 9000501 is one past the TA order number 9000500.
      Assert.Equal(9000501,ad.sacarUltimoIdPedidoPuntualAUT());
      Assert.Single(ad.sacarPedidoPuntualnumero("TM1").Rows);
      Assert.Single(ad.sacarPedidoPuntualDetalle("TM1").Rows);
      // 9001 is one past detail id 9000.
      Assert.Equal(9001,ad.sacarUltimoIdPedidoPuntualDetalle());
    }

    [Fact]
    public void ConsultasLibres()
    {
      Insertar("tbl_zona","descripcion",F("Zona 11"));
      // The same query runs through EjecutarSQL on three classes, and each must return the seeded
      // zone.
      string sql="SELECT * FROM dbo.tbl_zona WITH(NOLOCK)";
      Assert.Contains("Zona 11",Columna(Recepcion().EjecutarSQL(sql,"tbl_zona"),"descripcion"));
      Assert.Contains("Zona 11",Columna(new ADTransporte("RECEPCION",Base).EjecutarSQL(sql,"tbl_zona"),"descripcion"));
      Assert.Contains("Zona 11",Columna(new ADCDP("RECEPCION",Base).EjecutarSQL(sql,"tbl_zona"),"descripcion"));
      // A statement the database rejects gives null.
      Assert.Null(Recepcion().EjecutarSQL("SELECT * FROM tabla_que_no_existe","x"));
      Assert.Null(new ADTransporte("RECEPCION",Base).EjecutarSQL("SELECT * FROM tabla_que_no_existe","x"));
      Assert.Null(new ADCDP("RECEPCION",Base).EjecutarSQL("SELECT * FROM tabla_que_no_existe","x"));
    }
  }
}
