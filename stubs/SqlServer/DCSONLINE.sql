-- Stand-in data of the device registry.
CREATE TABLE tblErpConnectRegn (ID INTEGER PRIMARY KEY AUTOINCREMENT, CLIENTID TEXT, IMEI TEXT, RegDate TEXT, MOBILE TEXT, EMAIL TEXT, STATUS TEXT, BLNBlocked INTEGER DEFAULT 0);
GO
CREATE PROCEDURE sp_inserterpconnect @clientid NVARCHAR(30), @imei NVARCHAR(30), @date NVARCHAR(30), @mobile NVARCHAR(15), @email NVARCHAR(50), @status NVARCHAR(10) AS
INSERT INTO tblErpConnectRegn (CLIENTID, IMEI, RegDate, MOBILE, EMAIL, STATUS, BLNBlocked) VALUES (@clientid, @imei, @date, @mobile, @email, @status, 0);
SELECT last_insert_rowid();
