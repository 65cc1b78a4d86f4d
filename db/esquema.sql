-- Esquema de la base de datos de pruebas (SQLite) con las tablas y vistas que usan las sentencias de src/*.cs.
CREATE TABLE Atribuciones (
  NombreCorto nvarchar(30) NOT NULL,
  Aplicacion nvarchar(10) NOT NULL,
  Atribucion nvarchar(50) NOT NULL,
  Habilitado bit NOT NULL,
  PRIMARY KEY (NombreCorto, Aplicacion, Atribucion)
);
CREATE TABLE usuarios (
  cedula nvarchar(20) NOT NULL,
  PRIMARY KEY (cedula)
);
CREATE TABLE tbl_proveedores (
  tipo_idproveedor nvarchar(5) NOT NULL,
  numero_idproveedor nvarchar(20) NOT NULL,
  nombre_razon nvarchar(200),
  nombre_comercial nvarchar(200),
  contribuyente_especial nvarchar(10),
  PRIMARY KEY (tipo_idproveedor, numero_idproveedor)
);
CREATE TABLE TBL_HANGARES (
  HANGAR nvarchar(20) NOT NULL,
  LOCALIZACION nvarchar(100),
  DESCRIPCION nvarchar(100),
  ESTADO nvarchar(20),
  PRIMARY KEY (HANGAR)
);
CREATE TABLE TBL_TIPO_DOCUMENTO (
  TIPO_DOCUMENTO nvarchar(10) NOT NULL,
  DESCRIPCION nvarchar(100),
  PRIMARY KEY (TIPO_DOCUMENTO)
);
CREATE TABLE [Ordenes de Compra - Cabeceras] (
  GcOcoFol nvarchar(20) NOT NULL,
  GcOcoFecEm datetime,
  MbAuxRut nvarchar(20),
  MbAuxRdv nvarchar(5),
  MbAuxRex nvarchar(5),
  Num_Art int,
  GcOcoTotNe money,
  GcOcoTotAf money,
  GcOcoTotEx money,
  GcOcoTotIv money,
  GcOcoTotOt money,
  PRIMARY KEY (GcOcoFol)
);
CREATE TABLE tbl_ordencompra (
  numero_orden_compra nvarchar(20) NOT NULL,
  tipo nvarchar(5) NOT NULL,
  tipo_idproveedor nvarchar(5),
  numero_idproveedor nvarchar(20),
  estado nvarchar(20),
  total decimal(18,4),
  PRIMARY KEY (numero_orden_compra, tipo)
);
CREATE TABLE tbl_ordencompra_detalle (
  id_orden_compra_detalle int NOT NULL,
  numero_orden_compra nvarchar(20),
  tipo nvarchar(5),
  codigo_producto nvarchar(20),
  PRIMARY KEY (id_orden_compra_detalle)
);
CREATE TABLE TBL_TURNOSBC (
  NUMERO_TURNO nvarchar(20) NOT NULL,
  FECHA_LLEGADA datetime,
  HORA_LLEGADA nvarchar(8),
  HORA_SALIDA nvarchar(8),
  HANGAR nvarchar(20),
  ESTADO nvarchar(20),
  PRIMARY KEY (NUMERO_TURNO)
);
CREATE TABLE TBL_TURNODETALLE (
  NUMERO_TURNO nvarchar(20) NOT NULL,
  TIPO_DOCUMENTO nvarchar(10) NOT NULL,
  NUMERO_ORDEN_COMPRA nvarchar(20) NOT NULL,
  NUMERO_ID_PROVEEDOR nvarchar(20),
  NOMBRE_PROVEEDOR nvarchar(200),
  CANTIDAD_ARTICULOS int,
  VALOR_TOTAL money,
  ESTADO nvarchar(20),
  PRIMARY KEY (NUMERO_TURNO, TIPO_DOCUMENTO, NUMERO_ORDEN_COMPRA)
);
CREATE TABLE tbl_maestrofact (
  Compania nvarchar(10),
  Sucursal nvarchar(10),
  Oficina nvarchar(10),
  idbodega nvarchar(10),
  EstacionId nvarchar(10),
  tipo_documento nvarchar(5) NOT NULL,
  numero_factura int,
  Serie_Factura nvarchar(30) NOT NULL,
  fecha_factura datetime,
  numero_devolucion int,
  estatus nvarchar(1),
  PRIMARY KEY (tipo_documento, Serie_Factura)
);
CREATE TABLE tbl_detallefact (
  Compania nvarchar(10),
  Sucursal nvarchar(10),
  Oficina nvarchar(10),
  tipo_documento nvarchar(5) NOT NULL,
  numero_factura int,
  codigo_producto nvarchar(20),
  secuencial int NOT NULL,
  cantidad decimal(18,4),
  precio decimal(18,4),
  descuento decimal(18,4),
  precio_total decimal(18,4),
  codigo_motivo nvarchar(10),
  cantidad_devuelta decimal(18,4),
  cantidad_entregada decimal(18,4),
  excento_iva nvarchar(1),
  costo decimal(18,4),
  tipoproducto nvarchar(10),
  comision decimal(18,4),
  IdTaxGroup nvarchar(10),
  tipolinea nvarchar(10),
  comentario nvarchar(200),
  Descripcion nvarchar(200),
  valor_ice decimal(18,4),
  valor_iva decimal(18,4),
  tipo nvarchar(5),
  Rangos_Referencia nvarchar(100),
  Serie_Factura nvarchar(30) NOT NULL,
  Total_Ice_Item decimal(18,4),
  Total_Iva_Item decimal(18,4),
  Observacion_det nvarchar(200),
  Descuento_Factura decimal(18,4),
  PRIMARY KEY (tipo_documento, Serie_Factura, secuencial)
);
CREATE TABLE tbl_detallecanc (
  serie_factura nvarchar(30) NOT NULL,
  PRIMARY KEY (serie_factura)
);
CREATE TABLE tbl_desglosecanc (
  num_transcanc int NOT NULL,
  Serie_Factura nvarchar(30),
  PRIMARY KEY (num_transcanc)
);
CREATE TABLE tbl_clientes (
  numero_idcliente nvarchar(20) NOT NULL,
  PRIMARY KEY (numero_idcliente)
);
CREATE TABLE tbl_direcciones (
  numero_idcliente nvarchar(20) NOT NULL,
  direccion nvarchar(200) NOT NULL,
  PRIMARY KEY (numero_idcliente, direccion)
);
CREATE TABLE tbl_tarjetas (
  tarjeta nvarchar(20) NOT NULL,
  PRIMARY KEY (tarjeta)
);
CREATE TABLE tbl_formapago (
  forma_pago nvarchar(20) NOT NULL,
  PRIMARY KEY (forma_pago)
);
CREATE TABLE tbl_clases (
  clase nvarchar(10) NOT NULL,
  descripcion nvarchar(100),
  PRIMARY KEY (clase)
);
CREATE TABLE tbl_lineas (
  clase nvarchar(10) NOT NULL,
  linea int NOT NULL,
  descripcion nvarchar(100),
  PRIMARY KEY (clase, linea)
);
CREATE TABLE tbl_articulos (
  compania nvarchar(10) NOT NULL,
  codigo nvarchar(20) NOT NULL,
  descripcion nvarchar(200),
  clase nvarchar(10),
  linea int,
  valor_pos decimal(18,4),
  iva nvarchar(1),
  existencias decimal(18,4),
  es_kit nvarchar(1),
  pertenece_kit nvarchar(1),
  PRIMARY KEY (compania, codigo)
);
CREATE TABLE tbl_articulos_codigosbarra (
  codigo nvarchar(20) NOT NULL,
  codigo_barra nvarchar(30) NOT NULL,
  es_caja nvarchar(1),
  PRIMARY KEY (codigo, codigo_barra)
);
CREATE TABLE tbl_articulo_kit (
  Compania nvarchar(10) NOT NULL,
  cod_kit nvarchar(20) NOT NULL,
  codigo nvarchar(20) NOT NULL,
  PRIMARY KEY (Compania, cod_kit, codigo)
);
CREATE TABLE tbl_bodegaproducto (
  compania nvarchar(10) NOT NULL,
  sucursal nvarchar(10) NOT NULL,
  oficina nvarchar(10) NOT NULL,
  idbodega nvarchar(10) NOT NULL,
  codigo nvarchar(20) NOT NULL,
  estado nvarchar(1),
  PRIMARY KEY (compania, sucursal, oficina, idbodega, codigo)
);
CREATE TABLE RM_RECIBIR_CABECERA (
  IDRECIBIR int NOT NULL,
  PRIMARY KEY (IDRECIBIR)
);
CREATE TABLE RM_RECIBIR_DETALLE (
  IDRECIBIR int NOT NULL,
  IDRECIBIRDETALLE int NOT NULL,
  PRIMARY KEY (IDRECIBIR, IDRECIBIRDETALLE)
);
CREATE TABLE RM_RECIBIR_DETALLE_FACTURA (
  IDRECIBIR int NOT NULL,
  IDRECIBIRDETALLE int NOT NULL,
  NUM_FACT nvarchar(30),
  ESTADO nvarchar(20),
  PRIMARY KEY (IDRECIBIR, IDRECIBIRDETALLE)
);
CREATE TABLE RM_OFICINADEV (
  bodegadev nvarchar(10) NOT NULL,
  descripcion nvarchar(100),
  PRIMARY KEY (bodegadev)
);
CREATE TABLE tbl_ambiente (
  ambiente nvarchar(20) NOT NULL,
  PRIMARY KEY (ambiente)
);
CREATE TABLE tbl_movinvent (
  Compania nvarchar(10) NOT NULL,
  Sucursal nvarchar(10) NOT NULL,
  Oficina nvarchar(10) NOT NULL,
  idbodega nvarchar(10) NOT NULL,
  NumeroSecuencialMovimiento bigint NOT NULL,
  codigo_producto nvarchar(20) NOT NULL,
  fecha_mov datetime,
  tipo_mov nvarchar(10),
  tipo_causa nvarchar(10),
  num_mov bigint,
  estado nvarchar(20),
  PRIMARY KEY (Compania, Sucursal, Oficina, idbodega, NumeroSecuencialMovimiento, codigo_producto)
);
CREATE TABLE tbl_maestromovinvent (
  Compania nvarchar(10) NOT NULL,
  Sucursal nvarchar(10) NOT NULL,
  Oficina nvarchar(10) NOT NULL,
  tipo_mov nvarchar(10) NOT NULL,
  num_mov bigint NOT NULL,
  PRIMARY KEY (Compania, Sucursal, Oficina, tipo_mov, num_mov)
);
CREATE TABLE tbl_tipomov (
  TIPO_MOV nvarchar(10) NOT NULL,
  DESCRIPCION nvarchar(100),
  ESTADO nvarchar(20),
  PRIMARY KEY (TIPO_MOV)
);
CREATE TABLE tbl_tipocausa (
  TIPO_CAUSA nvarchar(10) NOT NULL,
  DESCRIPCION nvarchar(100),
  abreviatura nvarchar(10),
  estado nvarchar(20),
  PRIMARY KEY (TIPO_CAUSA)
);
CREATE TABLE tbl_tipomovcausa (
  TIPO_MOV nvarchar(10) NOT NULL,
  TIPO_CAUSA nvarchar(10) NOT NULL,
  PRIMARY KEY (TIPO_MOV, TIPO_CAUSA)
);
CREATE VIEW vmovinvent_varticulos AS
  SELECT m.*, a.descripcion
  FROM tbl_movinvent m
  INNER JOIN tbl_articulos a ON m.Compania = a.compania AND m.codigo_producto = a.codigo;
CREATE TABLE VSucursal (
  Sucursal nvarchar(10) NOT NULL,
  Nombre nvarchar(100),
  PRIMARY KEY (Sucursal)
);
CREATE TABLE VOficina (
  Compania nvarchar(10) NOT NULL,
  Sucursal nvarchar(10) NOT NULL,
  Oficina nvarchar(10) NOT NULL,
  idbodega nvarchar(10),
  Nombre nvarchar(100),
  provincia nvarchar(10),
  canton nvarchar(10),
  numero_idFranquiciado nvarchar(20),
  estado nvarchar(1),
  PRIMARY KEY (Compania, Sucursal, Oficina)
);
CREATE TABLE VBODEGAS (
  compania nvarchar(10) NOT NULL,
  sucursal nvarchar(10) NOT NULL,
  Oficina nvarchar(10) NOT NULL,
  idbodega nvarchar(10) NOT NULL,
  Nombre nvarchar(100),
  PRIMARY KEY (compania, sucursal, Oficina, idbodega)
);
CREATE TABLE tbl_ciudad (
  descripcion nvarchar(100) NOT NULL,
  PRIMARY KEY (descripcion)
);
CREATE TABLE tbl_zona (
  descripcion nvarchar(100) NOT NULL,
  PRIMARY KEY (descripcion)
);
CREATE TABLE PV_MINAVANCESVALORES (
  IDMINAVANCES int NOT NULL,
  descripcion nvarchar(200),
  FECHAINICIO datetime,
  FECHAFIN datetime,
  ESTADO nvarchar(20),
  PRIMARY KEY (IDMINAVANCES)
);
CREATE TABLE PV_MINAVANCESDETALLES (
  IDMINAVANCES int NOT NULL,
  COMPANIA nvarchar(10) NOT NULL,
  SUCURSAL nvarchar(10) NOT NULL,
  OFICINA nvarchar(10) NOT NULL,
  PRIMARY KEY (IDMINAVANCES, COMPANIA, SUCURSAL, OFICINA)
);
CREATE TABLE UBGRUPOS (
  GR_ID int NOT NULL,
  GR_INICIO nvarchar(10),
  GR_FIN nvarchar(10),
  PRIMARY KEY (GR_ID)
);
CREATE TABLE UBICACION (
  PR_COD nvarchar(20) NOT NULL,
  UB_DETAL nvarchar(50) NOT NULL,
  PRIMARY KEY (PR_COD, UB_DETAL)
);
CREATE TABLE INGRESOS_CAB (
  INC_USUDIGI nvarchar(30) NOT NULL,
  INC_COD bigint NOT NULL,
  PRIMARY KEY (INC_USUDIGI, INC_COD)
);
CREATE TABLE INGRESOS_DET (
  INC_USUDIGI nvarchar(30) NOT NULL,
  INC_COD bigint NOT NULL,
  IND_SEC int NOT NULL,
  PRIMARY KEY (INC_USUDIGI, INC_COD, IND_SEC)
);
