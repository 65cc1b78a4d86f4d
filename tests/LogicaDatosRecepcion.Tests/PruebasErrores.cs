/*
 * Checks that the data-access classes report a failure by returning null or false, and that a
 * failed save leaves no rows behind in any database it touched. That includes the CDP database and
 * a transaction handed in from another object. The tests share the one server that Servidor starts
 * for the "BaseDatos" collection, and each test keys its rows with codes or ids of its own.
 * Outcomes are checked afterwards by counting rows with Contar.
 */
namespace LogicaDatosRecepcion.Tests
{
  using System;
  using System.Data;
  using System.Linq;
  using Xunit;
  using static Datos;

  /// <summary>
  /// The error paths the jobs rest on, and the slips that once gave wrong results on good input.
  /// </summary>
  [Collection("BaseDatos")]
  public class PruebasErrores
  {
    [Fact]
    public void ListaRechazadaDaNull()
    {
      // Each list is malformed: an unquoted code, a trailing comma, a semicolon separator and an
      // unclosed quote. All four calls are expected to give null instead of a table.
      Assert.Null(new ADTransporte("RECEPCION",Base).ubicacionARTS("PR13"));
      Assert.Null(new ADTransporte("RECEPCION",Base).sacarubicaciongrupos("'PR13',"));
      Assert.Null(new ADTurnos("RECEPCION",Base).TodosLosTurnos("1;2"));
      Assert.Null(new ADPuntoVenta("RECEPCION",Base).sacaroficinas("'S1","","","","",""));
    }

    [Fact]
    public void GrabacionFallidaDeshaceTodo()
    {
      ADRecepcion ad=Recepcion();
      // The two detail rows repeat the same IDRECIBIR and IDRECIBIRDETALLE, so the save is
      // expected to fail. The count that follows shows that header 950 was not kept either.
      Assert.False(ad.grabar(Filas("RM_RECIBIR_CABECERA","IDRECIBIR",F(950)),
        Filas("RM_RECIBIR_DETALLE","IDRECIBIR,IDRECIBIRDETALLE",F(950,1),F(950,1))));
      Assert.Equal(0L,Contar("RM_RECIBIR_CABECERA","IDRECIBIR",950));
    }

    [Fact]
    public void PagoSinRespuestaCorrectaDeshaceAmbasBases()
    {
      // 50 strings overrun the 51 arguments, so the component is not even called.
      string[] xml=Enumerable.Repeat("x",50).ToArray();
      Assert.False(Recepcion().grabarconTR(Conjunto(Filas("tbl_articulos","compania,codigo",F("C20","A20"))),
        Conjunto(Filas(Cdp,"tbl_ciudad","descripcion",F("Ciudad 20"))),xml,"127.0.0.1"));
      // One count runs against each database, so neither the article nor the city may survive the
      // failure.
      Assert.Equal(0L,Contar("tbl_articulos","codigo","A20"));
      Assert.Equal(0L,Contar("tbl_ciudad","descripcion","Ciudad 20",Cdp));
    }

    [Fact]
    public void DescripcionSinIdEmpiezaElWhere()
    {
      Insertar("PV_MINAVANCESVALORES","IDMINAVANCES,descripcion",F(1001,"Busqueda uno"));
      // With an empty id and only a description fragment, the search is still expected to find
      // 1001.
      Assert.Equal(new[]{"1001"},Columna(new ADPuntoVenta("RECEPCION",Base).sacaravancescab("","Busqueda"),"IDMINAVANCES"));
    }

    [Fact]
    public void PeriodoDentroDeOtroSeSolapa()
    {
      Insertar("PV_MINAVANCESVALORES","IDMINAVANCES,descripcion,FECHAINICIO,FECHAFIN,ESTADO",
        F(1101,"Anual",new DateTime(2023,1,1),new DateTime(2023,12,31),"ACTIVO"));
      Insertar("PV_MINAVANCESDETALLES","IDMINAVANCES,COMPANIA,SUCURSAL,OFICINA",F(1101,"C11","S11","O11"));
      // The March window lies wholly inside the 2023 period, and the target id "0" leaves no
      // period out, so O11 is expected.
      Assert.Equal(new[]{"O11"},Columna(new ADPuntoVenta("RECEPCION",Base).sacaroficinasavances("2023-03-01","2023-03-31","0"),"OFICINA"));
    }

    [Fact]
    public void KardexSoloDeSuBodegaYProducto()
    {
      ADRecepcion ad=Recepcion();
      DataTable mov=ad.movInvent();
      mov.Rows.Add("C21","S21","O21","B21",1,"P21",new DateTime(2024,3,1),"EN","CO",1,"ACTIVO");
      mov.Rows.Add("C21","S21","O21","B21",1,"P22",new DateTime(2024,3,1),"EN","CO",1,"ACTIVO");
      mov.Rows.Add("C21","S21","O21","B22",1,"P21",new DateTime(2024,3,1),"EN","CO",1,"ACTIVO");
      Assert.True(ad.grabar(mov));
      // The three movements share company, branch and office but differ in product or warehouse.
      // Only the P21 row in B21 may come back.
      DataTable t=ad.SacarKardexArt("P21","O21","B21","C21","S21");
      Assert.Equal(new[]{"B21"},Columna(t,"idbodega"));
      Assert.Equal("P21",t.Rows[0]["codigo_producto"]);
    }

    [Fact]
    public void OficinasFiltranPorBodega()
    {
      Insertar("VOficina","Compania,Sucursal,Oficina,idbodega,Nombre,estado",F("C22","S22","O22","B22","Oficina","A"));
      // O22 is stored under warehouse B22, so asking for B99 yields no rows.
      Assert.Empty(Recepcion().SacarOficinas("S22","O22","B99").Rows);
    }

    [Fact]
    public void ListasSeparadasPorComas()
    {
      Insertar("VOficina","Compania,Sucursal,Oficina,Nombre,estado",
        F("C23","S23","O231","Uno","A"),F("C23","S23","O232","Dos","A"),F("C23","S23","O233","Tres","A"));
      Insertar("tbl_articulos","compania,codigo,linea",F("C23","P1",1),F("C23","P2",1));
      Insertar("tbl_bodegaproducto","compania,sucursal,oficina,idbodega,codigo,estado",F("C23","S23","O23","B23","P1","A"),F("C23","S23","O23","B23","P2","A"));
      ADRecepcion ad=Recepcion();
      // The comma list names offices to leave out, so of O231, O232 and O233 only O233 remains.
      // The next call takes bare codes, while SacarArticulosExistentes takes codes already wrapped
      // in quotes.
      Assert.Equal(new[]{"O233"},Columna(ad.SacarOficinas("S23","","","O231,O232"),"Oficina"));
      Assert.Equal(new[]{"P1","P2"},Columna(ad.ObtenerArticulosBodegaProductos("B23","O23","S23","P1,P2"),"codigo"));
      Assert.Equal(new[]{"P1","P2"},Columna(ad.SacarArticulosExistentes("C23","'P1','P2'"),"codigo"));
    }

    [Fact]
    public void PrimeraDevolucionEsUno()
    {
      // No return exists for this office, so numbering starts at 1.
      Assert.Equal("1",Recepcion().SacarSiguienteidDev("O24","C24","S24","E24","B24"));
    }

    [Fact]
    public void CdpFallidoDeshaceTodo()
    {
      ADRecepcion ad=Recepcion();
      // The CDP set holds the same city twice, which is expected to make the CDP part fail. A
      // function builds it so that each call gets a fresh set.
      Func<DataSet> cdp=() => Conjunto(Filas(Cdp,"tbl_ciudad","descripcion",F("Ciudad 25"),F("Ciudad 25")));
      Assert.False(ad.grabarconTR(Conjunto(Filas("tbl_articulos","compania,codigo",F("C25","A25"))),cdp(),null,""));
      // Nothing is left holding the CDP database.
      Assert.True(new ADCDP("RECEPCION",Cdp).grabar(Conjunto(Filas(Cdp,"tbl_ciudad","descripcion",F("Ciudad 26")))));
      // grabarubiart leaves its U25 row pending in an open transaction on TRANSPORTE.
      // grabarconTRCDPATR must then drop that row along with its own work.
      IDbTransaction otra=new ADTransporte("RECEPCION",Otra).grabarubiart(Filas(Otra,"UBICACION","PR_COD,UB_DETAL",F("U25","A")));
      Assert.False(ad.grabarconTRCDPATR(Conjunto(Filas("tbl_articulos","compania,codigo",F("C25","A26"))),cdp(),otra,null,""));
      // The counts on all three databases confirm that nothing from either failed call was kept.
      Assert.Equal(0L,Contar("tbl_articulos","compania","C25"));
      Assert.Equal(0L,Contar("tbl_ciudad","descripcion","Ciudad 25",Cdp));
      Assert.Equal(0L,Contar("UBICACION","PR_COD","U25",Otra));
    }

    [Fact]
    public void UbicacionFallidaNoRetieneLaBase()
    {
      // Duplicate U27 rows make the save fail, so no transaction comes back. The following save on
      // the same database must still succeed.
      Assert.Null(new ADTransporte("RECEPCION",Otra).grabarubiart(Filas(Otra,"UBICACION","PR_COD,UB_DETAL",F("U27","A"),F("U27","A"))));
      Assert.True(new ADTransporte("RECEPCION",Otra).grabar(Conjunto(Filas(Otra,"UBICACION","PR_COD,UB_DETAL",F("U28","A")))));
      Assert.Equal(0L,Contar("UBICACION","PR_COD","U27",Otra));
    }

    [Fact]
    public void CadaGrabacionCierraSuConexion()
    {
      // More saves than the connection pool holds (100), each by a new object that is kept alive,
      // so only closing hands a connection back; with no header rows nothing is saved.
      DataSet pedido=Conjunto(Filas("tbl_ordencompra","numero_orden_compra",new object[0][]),Filas("tbl_ordencompra_detalle","tipo",new object[0][]));
      DataSet articulos=Conjunto(Filas("tbl_articulos","compania",new object[0][]),Filas("tbl_bodegaproducto","compania",new object[0][]));
      foreach (ADRecepcion ad in Enumerable.Range(0,101).Select(i => Recepcion()).ToArray())
        Assert.True(ad.grabarPedidosTiniValdaLor(pedido,articulos));
    }
  }
}
