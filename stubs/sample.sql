-- Sample database for the SQL Server stand-in (stubs/OleDb.cs), as a SQLite script:
--   sqlite3 stubs/sample.db < stubs/sample.sql
-- The catalog tables hold what SQL Server's would; names and xtype compare case-insensitively.
create table sysobjects (id integer primary key, name varchar(128) collate nocase, xtype char(2) collate nocase, category int);
create table syscolumns (id int, colid int, name varchar(128) collate nocase, xtype int, colstat int);
create table systypes (name varchar(128) collate nocase, xusertype integer primary key);
create table syscomments (id int, text text);

insert into systypes values ('int', 56), ('bit', 104), ('money', 60), ('decimal', 106), ('varchar', 167), ('datetime', 61);

-- goods: id is the identity column (colstat 1); the rows are stored out of id order.
create table goods (id int, name varchar(50), price money, qty int, weight decimal(10, 2), onsale bit, added datetime);
insert into goods values (3, 'O''Neil tea', 12.5, null, 0.25, 0, '2024-03-01 00:00:00');
insert into goods values (1, '绿茶', 8, 20, 1.5, 1, '2024-01-15 00:00:00');
insert into goods values (2, 'coffee', 30.75, 5, null, 1, null);
insert into sysobjects values (1, 'goods', 'U', 0);
insert into syscolumns values (1, 1, 'id', 56, 1), (1, 2, 'name', 167, 0), (1, 3, 'price', 60, 0), (1, 4, 'qty', 56, 0), (1, 5, 'weight', 106, 0), (1, 6, 'onsale', 104, 0), (1, 7, 'added', 61, 0);

-- Two user procedures and one system procedure (category 2), which the list leaves out.
insert into sysobjects values (2, 'up_goods_list', 'P', 0), (3, 'up_add_goods', 'P', 0), (4, 'sp_helpgoods', 'P', 2);
insert into syscomments values (2, '-- lists the goods
CREATE PROCEDURE up_goods_list
AS
select * from goods order by id
');
insert into syscomments values (3, 'create proc up_add_goods @name varchar(50)
as
insert into goods (name) values (@name)
');
insert into syscomments values (4, 'CREATE PROCEDURE sp_helpgoods AS select 1
');
