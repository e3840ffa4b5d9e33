-- The tables that transformar reads, as they are before the upgrade.
create table [SERIE FACTURACION VENTAS] (idsfve integer primary key, cosfve nvarchar(10), descri nvarchar(50));
create table [CABECERA FACTURA CLIENTE] (idcfc integer primary key, num_fact int, idclie int, idsfve int);
create table CLIENTE (idclie integer primary key, nombre nvarchar(100), nif nchar(15), condpago ntext);
create table [DIRECCIONES CLIENTE] (iddicl integer primary key, idclie int, princi bit, direcci nvarchar(100), numero nvarchar(10), escale nvarchar(10), piso nvarchar(10), puerta nvarchar(10), idprov int, idcopo int, idtivi int);
create table [CODIGO POSTAL] (idcopo integer primary key, cocopo nvarchar(5), pobl nvarchar(100), idprov int);
create table PROVINCIA (idprov integer primary key, descri nvarchar(100));
create table [TIPO VIA] (idtivi integer primary key, descri nvarchar(50));
create table CABECERA_TICKET_TPV (idctt integer primary key, ticketnum int);
create table [PARAMETROS GENERALES QUIOSCO] (idpgq integer primary key, nombre nvarchar(100));
