-- Stand-in data of one sample company: master data, orders, and the procedures the app calls.
-- Passwords are stored as the login compares them: the ASCII codes of the upper-cased password (1234 -> 49505152).
CREATE TABLE tblUserMaster (UserName TEXT, pwd TEXT, GroupID INTEGER, EmpID INTEGER, KOTVchTypeID INTEGER, KOTPrefix TEXT);
CREATE TABLE tblVchType (VchTypeID INTEGER PRIMARY KEY, VchType TEXT, numberingcode TEXT, SubWindowCategoryIDs TEXT, ParentID INTEGER);
CREATE TABLE tblCategories (CategoryID INTEGER PRIMARY KEY, Category TEXT);
CREATE TABLE tblItemMaster (ItemID INTEGER PRIMARY KEY, ItemName TEXT, ItemCode TEXT, CategoryID INTEGER, Srate REAL, activestatus INTEGER);
CREATE TABLE tblTable (TableID INTEGER PRIMARY KEY, TableName TEXT, PriceListID INTEGER, ccid INTEGER);
CREATE TABLE tblEmployee (EmpID INTEGER PRIMARY KEY, Name TEXT, blnSalesStaff INTEGER, Active INTEGER);
CREATE TABLE tblSplInstruction (ID INTEGER PRIMARY KEY, SplInstruction TEXT, intMode INTEGER);
CREATE TABLE tblPriceList (PLID INTEGER, PriceList TEXT, PLSrate REAL, ItemID INTEGER);
CREATE TABLE tblOrder (InvID INTEGER PRIMARY KEY AUTOINCREMENT, InvNo TEXT, SortNumber INTEGER, VchTypeID INTEGER, InvDate TEXT, TableID INTEGER, CCID INTEGER,
    SalesmanID INTEGER, UserName TEXT, PLID INTEGER, NetAmount REAL, Processed INTEGER DEFAULT 0, Cancelled INTEGER DEFAULT 0, Status TEXT DEFAULT '0');
CREATE TABLE tblOrderItem (ID INTEGER PRIMARY KEY AUTOINCREMENT, InvID INTEGER, ItemID INTEGER, Qty REAL, Rate REAL, splInstructionID TEXT, splInstruction TEXT);
-- One row a line of an order; orderno is the order's InvID, orderstatus 1 once the order is processed.
CREATE VIEW vwOrders AS
SELECT o.InvID AS orderno, o.InvNo, o.SalesmanID AS WaiterID, t.TableName AS tablename, i.ItemID AS itemid, m.ItemName AS itemname,
    i.Qty AS qty, i.Rate AS rate, i.splInstructionID AS InstructionId, i.splInstruction AS Instruction,
    CASE WHEN ifnull(o.Processed, 0) = 1 THEN 1 ELSE 0 END AS orderstatus
FROM tblOrder o JOIN tblOrderItem i ON i.InvID = o.InvID JOIN tblTable t ON t.TableID = o.TableID JOIN tblItemMaster m ON m.ItemID = i.ItemID;

INSERT INTO tblUserMaster VALUES ('ADMIN', 'admin', 1, 1, 11, 'KOT-');
INSERT INTO tblUserMaster VALUES ('RAVI', '49505152', 2, 2, 11, 'KOT-');
INSERT INTO tblVchType VALUES (11, 'KOT', 'KOT', '1', 51);
INSERT INTO tblVchType VALUES (12, 'Sales', 'SI', '', 40);
INSERT INTO tblCategories VALUES (1, 'Starters');
INSERT INTO tblCategories VALUES (2, 'Main Course');
INSERT INTO tblCategories VALUES (3, 'Beverages');
INSERT INTO tblItemMaster VALUES (1, 'Paneer Tikka', 'P01', 1, 180, 1);
INSERT INTO tblItemMaster VALUES (2, 'Veg Soup', 'S01', 1, 90, 1);
INSERT INTO tblItemMaster VALUES (3, 'Chicken Biryani', 'B01', 2, 250, 1);
INSERT INTO tblItemMaster VALUES (4, 'Veg Fried Rice', 'R01', 2, 160, 1);
INSERT INTO tblItemMaster VALUES (5, 'Lime Soda', 'D01', 3, 40, 1);
INSERT INTO tblItemMaster VALUES (6, 'Old Punch', 'D02', 3, 30, 0);
INSERT INTO tblTable VALUES (1, 'T1', 0, 0);
INSERT INTO tblTable VALUES (2, 'T2', 0, 1);
INSERT INTO tblTable VALUES (3, 'AC1', 1, 1);
INSERT INTO tblEmployee VALUES (1, 'Admin', 1, 1);
INSERT INTO tblEmployee VALUES (2, 'Ravi', 1, 1);
INSERT INTO tblEmployee VALUES (3, 'Anu', 1, 1);
INSERT INTO tblEmployee VALUES (4, 'Manager', 0, 1);
INSERT INTO tblSplInstruction VALUES (1, 'Less spicy', 0);
INSERT INTO tblSplInstruction VALUES (2, 'No onion', 0);
INSERT INTO tblSplInstruction VALUES (3, 'Extra cheese', 0);
INSERT INTO tblSplInstruction VALUES (4, 'Kitchen only', 1);
INSERT INTO tblPriceList VALUES (1, 'AC', 200, 1);
INSERT INTO tblPriceList VALUES (1, 'AC', 100, 2);
INSERT INTO tblPriceList VALUES (1, 'AC', 280, 3);
INSERT INTO tblPriceList VALUES (1, 'AC', 45, 5);
GO
-- Adds one uploaded order line. The order's first line makes its tblOrder header, with the table's price list;
-- NetAmount stays the sum of the order's lines. Returns the order's InvID.
CREATE PROCEDURE sp_sync @itemid INT, @rate DECIMAL(18,2), @qty DECIMAL(18,2), @status INT, @orderno INT, @TID INT, @CID INT, @WID INT,
    @VchID INT, @date NVARCHAR(30), @username NVARCHAR(30), @InstructionId NVARCHAR(100), @InvNumber NVARCHAR(30) AS
INSERT INTO tblOrder (InvNo, SortNumber, VchTypeID, InvDate, TableID, CCID, SalesmanID, UserName, PLID, NetAmount, Status)
SELECT @InvNumber, @orderno, @VchID, @date, @TID, @CID, @WID, @username, ifnull((SELECT PriceListID FROM tblTable WHERE TableID = @TID), 0), 0, @status
WHERE NOT EXISTS (SELECT 1 FROM tblOrder WHERE InvNo = @InvNumber AND VchTypeID = @VchID);
INSERT INTO tblOrderItem (InvID, ItemID, Qty, Rate, splInstructionID, splInstruction)
SELECT InvID, @itemid, @qty, @rate, @InstructionId,
    (SELECT group_concat(SplInstruction) FROM tblSplInstruction WHERE ',' || @InstructionId || ',' LIKE '%,' || ID || ',%')
FROM tblOrder WHERE InvNo = @InvNumber AND VchTypeID = @VchID;
UPDATE tblOrder SET NetAmount = (SELECT sum(Qty * Rate) FROM tblOrderItem WHERE tblOrderItem.InvID = tblOrder.InvID)
WHERE InvNo = @InvNumber AND VchTypeID = @VchID;
SELECT InvID FROM tblOrder WHERE InvNo = @InvNumber AND VchTypeID = @VchID;
GO
-- Cancels the order whose InvID is @orderNo.
CREATE PROCEDURE sp_update @orderNo INT AS
UPDATE tblOrder SET Cancelled = 1 WHERE InvID = @orderNo;
SELECT changes();
