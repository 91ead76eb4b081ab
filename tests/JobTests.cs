/*
 * Each test builds its own App in a using block, drives the app through Device commands, and
 * checks three things: the text of the current screen, rows from the phone's SQLite file via
 * Local, and rows from the cloud catalogs via Query. App deletes the phone's database and
 * preferences, starts a new server and launches the app. Tests run one at a time because
 * DCSONLINE, TZ and the files under HOME are shared by the whole process. Several tests rename a
 * table, check the error text the app shows, then rename the table back before going on.
 */
using System;
using System.IO;
using Xunit;

namespace EVSAVEL.Tests
{
    /// <summary>One test a job of the app, driven from the device as a user would, then the rules the jobs rest on.</summary>
    public class JobTests
    {
        [Fact]
        public void LaunchShowsRegistrationAndSelectLoadsTheClientsCompanies()
        {
            using (var app = new App())
            {
                // On a fresh start only the registration fields and the Select button are shown,
                // and there is no Ok button until companies have been loaded.
                Assert.Contains("== MainActivity ==\ntxtcloudname1: \ntxtclientid1: \ntxtmobile1: \nselect1: [Select]\n", app.Screen);
                Assert.DoesNotContain("[Ok]", app.Screen);
                app.Do("type txtcloudname1 " + app.Cloud, "type txtclientid1 1001", "tap select1");
                // After Select, the company spinner shows SAMPLEKOT selected and the Select button
                // gives way to Ok.
                Assert.Contains("spinner4: *SAMPLEKOT\nOk: [Ok]", app.Screen);
                Assert.DoesNotContain("[Select]", app.Screen);
            }
        }

        [Fact]
        public void RegisterDownloadsMasterDataAndRecordsTheDevice()
        {
            using (var app = new App())
            {
                Assert.Contains("== loginactivity ==", app.Register());
                // The registration fields typed by App.Register are stored together with the
                // chosen company code in one TABLELOGIN row.
                Assert.Equal(new[] { app.Cloud + "|1001|9876543210|SAMPLEKOT" }, app.Local("select cloudname, clientid, mobile, companycode from TABLELOGIN"));
                // The counts come from the cloud catalog's master tables, in the order of the
                // select: 1 voucher, 2 users, 3 categories, 5 items, 3 tables, 3 waiters, 3
                // special instructions, 4 price list rows and 1 member row.
                Assert.Equal(new[] { "1|2|3|5|3|3|3|4|1" }, app.Local("select (select count(*) from TABLEVOUCHER), (select count(*) from TABLEUSER),"
                    + " (select count(*) from TABLECATEGORY), (select count(*) from TABLEITEM), (select count(*) from TABLETABLE), (select count(*) from TABLEWAITER),"
                    + " (select count(*) from TABLESPLINSTRUCTION), (select count(*) from TABLEPRICELIST), (select count(*) from TABLEMEMLAST)"));
                // The mobile number is stored as the IMEI as well, and the device is registered
                // both locally and in DCSONLINE's tblErpConnectRegn, unblocked (BLNBlocked 0).
                Assert.Equal(new[] { "1001|9876543210|9876543210|SAMPLEKOT|insert" }, app.Local("select clientid, imei, mobile, company, status from TABLEIMEI"));
                Assert.Equal(new[] { "1001|9876543210|SAMPLEKOT|insert|0" }, app.Query("DCSONLINE", "select CLIENTID, IMEI, EMAIL, STATUS, BLNBlocked from tblErpConnectRegn"));
                // With the price list table missing, registering again fails part way: the app
                // stays on registration and shows the SQL Server error as a toast. The table is
                // renamed back so later steps see normal data.
                app.Query("SAMPLEKOT", "alter table tblPriceList rename to tblPriceListGone");
                app.Do("menu ChangeCompany", "tap select1", "tap Ok");
                Assert.Contains("== MainActivity ==", app.Screen);
                Assert.Contains("toast: Invalid object name 'tblPriceList'.", app.Screen);
                app.Query("SAMPLEKOT", "alter table tblPriceListGone rename to tblPriceList");
                // DCSONLINE now names a catalog without sp_inserterpconnect. Relaunching clears
                // the app's static connection fields before registering again, so the missing
                // procedure's error is what the toast shows.
                Environment.SetEnvironmentVariable("DCSONLINE", "Data Source=" + app.Cloud + ";Initial Catalog=RALNEZOStartup;User ID=sa;Password=x");
                app.Launch();
                app.Do("menu ChangeCompany", "tap select1", "tap Ok");
                Assert.Contains("== MainActivity ==", app.Screen);
                Assert.Contains("toast: Could not find stored procedure 'sp_inserterpconnect'.", app.Screen);
            }
        }

        [Fact]
        public void RegisteredStartGoesToLoginWithTheStoredCloudAndCompany()
        {
            using (var app = new App())
            {
                app.Register();
                // Once registered, a relaunch skips registration and opens the login screen with
                // the stored cloud and company.
                Assert.Contains("== loginactivity ==", app.Launch());
                app.LogIn();
                // Uploading right after login, with nothing saved, still reports the sync as done.
                Assert.Contains("toast: Sync Done", app.Do("tap txtUpload"));
            }
        }

        [Fact]
        public void ChangeCompanyOpensRegistrationFilledIn()
        {
            using (var app = new App())
            {
                app.Register();
                app.Do("menu ChangeCompany");
                // Change Company opens registration with the stored cloud, client id and mobile
                // filled in.
                Assert.Contains("== MainActivity ==\ntxtcloudname1: " + app.Cloud + "\ntxtclientid1: 1001\ntxtmobile1: 9876543210\nselect1: [Select]", app.Screen);
                Assert.Contains("== loginactivity ==", app.Do("tap select1", "tap Ok"));
                // Registering the same company again keeps a single TABLELOGIN row rather than
                // adding one.
                Assert.Single(app.Local("select * from TABLELOGIN"));
                // Registering with the mobile field cleared leaves the stored mobile unchanged.
                Assert.Contains("== loginactivity ==", app.Do("menu ChangeCompany", "type txtmobile1 ", "tap select1", "tap Ok"));
                Assert.Equal(new[] { "9876543210" }, app.Local("select mobile from TABLELOGIN"));
            }
        }

        [Fact]
        public void LogInComparesTheEncodedPasswordAndRemembersTheUser()
        {
            using (var app = new App())
            {
                // A wrong password keeps the user on the login screen with a toast.
                app.LogIn("ravi", "4321");
                Assert.Contains("== loginactivity ==", app.Screen);
                Assert.Contains("toast: Check Username and password", app.Screen);
                Assert.Contains("toast: Check Username and password", app.LogIn("support", "YOUR_SUPPORT_PASSWORD"));
                // With the local TABLEUSER missing, login shows SQLite's own error text, which
                // shows the check is made against the phone's copy of the users.
                app.Local("alter table TABLEUSER rename to TABLEUSERGONE");
                Assert.Contains("no such table: TABLEUSER", app.LogIn("ravi", "1234"));
                app.Local("alter table TABLEUSERGONE rename to TABLEUSER");
                Assert.Contains("KOTCONNECT (ravi)", app.LogIn("ravi", "1234"));
                // The plain password must not appear in the preferences file after a login without
                // Remember me.
                Assert.DoesNotContain("password=1234", File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "shared_prefs.txt")));
                app.Launch();
                // Remember me is ticked on a fresh launch before logging in, so the next launch
                // comes back with user, password and the ticked box already filled.
                app.Do("tap radiocms");
                Assert.Contains("txtKOTActionBarHeading: KOTCONNECT (ravi)", app.LogIn("ravi", "1234"));
                Assert.Contains("txtun: ravi\ntxtpwd: 1234\nradiocms: [x] Remember me", app.Launch());
                // ADMIN with password admin is accepted too, and the heading shows the user name
                // as typed.
                Assert.Contains("KOTCONNECT (ADMIN)", app.LogIn("ADMIN", "admin"));
            }
        }

        [Fact]
        public void SyncDownloadsServerChangesWithoutDoubling()
        {
            using (var app = new App())
            {
                app.Register();
                // A fourth category is added on the server and item 1's rate is changed, while the
                // item count stays at 5.
                app.Query("SAMPLEKOT", "insert into tblCategories values (4, 'Desserts'); update tblItemMaster set Srate = 190 where ItemID = 1");
                app.Do("menu Sync");
                // 4|5|190 shows that the new category arrived, the five existing items were
                // updated rather than added again, and item 1 now has the new rate.
                Assert.Equal(new[] { "4|5|190" }, app.Local("select (select count(*) from TABLECATEGORY), (select count(*) from TABLEITEM), (select Srate from TABLEITEM where ItemID = 1)"));
                app.LogIn();
                // The new category is listed at position 3, after the three original ones.
                Assert.Contains("  3: Desserts\n", app.Do("tap txtnewkot"));
            }
        }

        [Fact]
        public void BackOnLoginAsksAndLogoutEndsTheApp()
        {
            using (var app = new App())
            {
                app.Register();
                // Back on the login screen asks for confirmation instead of leaving.
                Assert.Contains("buttons: [Logout] | [Cancel]", app.Do("back"));
                Assert.Contains("== loginactivity ==", app.Do("press Cancel"));
                // Choosing Logout ends the whole app, and Device.Ended reports it.
                Assert.Contains("(the app has ended)", app.Do("back", "press Logout"));
                Assert.True(app.Device.Ended);
            }
        }

        [Fact]
        public void HomeShowsTheUserAndTheSliderTurns()
        {
            using (var app = new App())
            {
                app.LogIn();
                // The heading carries the logged-in user, and the slider starts on page 1 of 4.
                Assert.Contains("txtKOTActionBarHeading: KOTCONNECT (ravi)\nviewPager: page 1/4 (Image2)", app.Screen);
                // After six seconds the slider has moved on by exactly one page.
                Assert.Contains("viewPager: page 2/4 (Image3)", app.Do("wait 6"));
            }
        }

        [Fact]
        public void NewKotListsCategoriesTablesAndWaiters()
        {
            using (var app = new App())
            {
                app.LogIn();
                // The table spinner starts on All and the chair spinner on its last waiter.
                Assert.Contains("Table: *All | T1 | T2 | AC1\nChair: Admin | Ravi | *Anu\nList: 3 rows\n  0: Starters\n  1: Main Course\n  2: Beverages", app.Do("tap txtnewkot"));
            }
        }

        [Fact]
        public void ItemsOfACategoryWithRatesAndSearch()
        {
            using (var app = new App())
            {
                app.LogIn();
                app.Do("tap txtnewkot", "pick Table 1", "pick List 0");
                // Each row is name, code and rate.
                Assert.Contains("lstgridview: 2 rows\n  0: Paneer Tikka | 1 | 180\n  1: Veg Soup | 2 | 90", app.Screen);
                Assert.Contains("lstgridview: 1 rows\n  0: Veg Soup | 2 | 90", app.Do("type txtsearch soup"));
                // Searching for 01 matches both items, so the search also looks at something other
                // than the names.
                Assert.Contains("lstgridview: 2 rows\n  0: Paneer Tikka | 1 | 180\n  1: Veg Soup | 2 | 90", app.Do("type txtsearch 01"));
                // When the search matches no items, the app shows a toast instead of an empty
                // list.
                Assert.Contains("toast: No Items Present", app.Do("type txtsearch zzz"));
            }
        }

        [Fact]
        public void PriceListTableTakesItsRatesWithinTheVouchersCategories()
        {
            using (var app = new App())
            {
                // Categories 1 and 2 are set on the voucher type, so position 2, the third
                // category, falls outside them.
                app.Query("SAMPLEKOT", "update tblVchType set SubWindowCategoryIDs = '1,2' where VchTypeID = 11");
                app.LogIn();
                // Table position 3 is AC1, whose price list gives Paneer Tikka 200 and Veg Soup
                // 100 instead of 180 and 90.
                app.Do("tap txtnewkot", "pick Table 3", "pick List 0");
                Assert.Contains("lstgridview: 2 rows\n  0: Paneer Tikka | 1 | 200\n  1: Veg Soup | 2 | 100", app.Screen);
                Assert.Contains("lstgridview: 1 rows\n  0: Veg Soup | 2 | 100", app.Do("type txtsearch soup"));
                Assert.Contains("lstgridview: 1 rows\n  0: Chicken Biryani | 3 | 280", app.Do("back", "pick List 1"));
                // Category 2 has no price list rates for AC1, so a toast is shown instead of an
                // item list.
                Assert.Contains("toast: No Items PriceList Rate Has Not Updated", app.Do("back", "pick List 2"));
            }
        }

        [Fact]
        public void CartAddsTheLineOnceWithItsQuantityAndInstructions()
        {
            using (var app = new App())
            {
                app.LogIn();
                // The quantity starts at 1, goes to 3 with the two plus taps and back to 2 with
                // the minus tap. The checked instruction at position 1 and the typed text are
                // joined with a comma into Instruction.
                app.Do("tap txtnewkot", "pick Table 1", "pick Chair 0", "pick List 0", "pick lstgridview 0", "tap btnplus", "tap btnplus", "tap btnminus",
                    "check splListView2 1", "tap btnaddInstruction", "type txtspecialinstruction hot", "tap btnUpdateCart");
                Assert.Equal(new[] { "Paneer Tikka|180|2|1|1|Less spicy,hot" }, app.Local("select ItemName, Rate, qty, TableID, InstructionID, Instruction from TABLETEMP"));
                // Going back resets the chair spinner to its first waiter.
                Assert.Contains("Chair: *Admin | Ravi | Anu", app.Do("back"));
                // The cart row reads serial, name_code, quantity, rate and amount: 2 × 180 = 360.
                Assert.Contains("  0: 1 | Paneer Tikka_1 | 2 | 180 | 360", app.Do("pick List 0", "tap btnview"));
                // Adding an item that is already in the cart is refused, whatever its quantity.
                Assert.Contains("toast: Item is already added", app.Do("tap btnAdd", "pick List 0", "pick lstgridview 0", "type txtqty 2", "tap btnUpdateCart"));
                // A quantity of 0 is refused and the cart screen stays open.
                Assert.Contains("toast: Please Atleast One Quantity", app.Do("pick lstgridview 1", "type txtqty 0", "tap btnUpdateCart"));
                Assert.Contains("== cartactivity ==", app.Screen);
                Assert.Contains("toast: Please Atleast One Quantity", app.Do("type txtqty ", "tap btnUpdateCart"));
                // With the quantity field empty, plus gives 1, and minus does not take it below 1.
                Assert.Contains("txtqty: 1\n", app.Do("tap btnplus"));
                Assert.Contains("txtqty: 1\n", app.Do("tap btnminus"));
                // None of the refused adds wrote a row, so only the first line remains.
                Assert.Single(app.Local("select * from TABLETEMP"));
            }
        }

        [Fact]
        public void ViewCartShowsLinesTotalAndNumberAndEditsThem()
        {
            using (var app = new App())
            {
                app.LogIn();
                app.Do("tap txtnewkot", "pick Table 1", "pick List 0", "pick lstgridview 0", "type txtqty 2", "tap btnUpdateCart",
                    "pick lstgridview 1", "tap btnUpdateCart", "tap btnview");
                // The amount is the sum of the lines, 2 × 180 + 90 = 450, and the first order
                // number is KOT-1.
                Assert.Contains("txtOrder: KOT-1\ntxtTable: T1\ntxtCustomer: \ntxtAmount: 450", app.Screen);
                Assert.Contains("  0: 1 | Paneer Tikka_1 | 2 | 180 | 360\n  1: 2 | Veg Soup_2 | 1 | 90 | 90", app.Screen);
                // Editing the first line to 3 gives 3 × 180 + 90 = 630.
                Assert.Contains("txtAmount: 630", app.Do("pick listView 0", "type txtqty 3", "tap btnUpdateCart", "tap btnview"));
                Assert.Contains("listView: 1 rows\n  0: 1 | Veg Soup_2 | 1 | 90 | 90", app.Do("pick listView 0", "tap btndelete", "press Yes"));
                // Cancelling the cart empties TABLETEMP and goes back to the category screen.
                Assert.Contains("toast: Deleted", app.Do("tap btnCancel", "press Yes"));
                Assert.Contains("== categoryactivity ==", app.Screen);
                Assert.Empty(app.Local("select * from TABLETEMP"));
            }
        }

        [Fact]
        public void SaveUploadsOnlineKeepsOfflineAndAdvancesTheNumber()
        {
            // The phone's clock is set to the afternoon (14:00 to 15:00).
            string zone = Environment.GetEnvironmentVariable("TZ");
            // Etc/GMT names use the inverted sign, so Etc/GMT-N means N hours ahead of UTC. At 09
            // UTC this sets Etc/GMT-5 (local 14), and at 20 UTC it sets Etc/GMT+6 (also local 14).
            int hour = DateTime.UtcNow.Hour;
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (hour > 14 ? "+" : "-") + Math.Abs(14 - hour));
            // Cached zone data is cleared so that the new TZ takes effect at once, both here and
            // after it is restored.
            TimeZoneInfo.ClearCachedData();
            try
            {
                using (var app = new App())
                {
                    app.LogIn();
                    // Saving with an empty cart is refused.
                    Assert.Contains("toast: Please add Items and save", app.Do("tap txtnewkot", "pick List 0", "tap btnview", "tap btnSave"));
                    // This leaves a cart line with chair 1 and goes up to the home screen without
                    // saving, so the cart line must survive into the next check.
                    app.Do("back", "pick Table 1", "pick Chair 0", "pick List 0", "pick lstgridview 0", "tap btnUpdateCart", "back", "pick Chair 2", "up");
                    app.SaveOrder(1, 0, 0, 2);
                    // The online save goes straight to the server, with SalesmanID 2 from the
                    // chair picked before going up and NetAmount 2 × 180 = 360.
                    Assert.Equal(new[] { "KOT-1|1|1|2|360" }, app.Query("SAMPLEKOT", "select InvNo, SortNumber, TableID, SalesmanID, NetAmount from tblOrder"));
                    // The hour may be 15 if the clock passes the hour while the test runs.
                    Assert.Matches(" 1[45]:", app.Query("SAMPLEKOT", "select InvDate from tblOrder")[0]);
                    // The unsaved line from before is still in TABLETEMP and no local order was
                    // written.
                    Assert.Equal(new[] { "Paneer Tikka|1|1" }, app.Local("select ItemName, qty, ChairID from TABLETEMP union all select InvNo, 0, 0 from TABLEORDER"));
                    app.Do("network off");
                    app.SaveOrder(2, 0, 1);
                    // Offline, the order is kept in the phone's tables and gets the next number,
                    // 2.
                    Assert.Equal(new[] { "KOT-2|2|2|90" }, app.Local("select InvNo, AutoNum, TableID, BillAmt from TABLEORDER"));
                    Assert.Equal(new[] { "KOT-2|2|Veg Soup|1|90" }, app.Local("select InvNo, InvID, ItemName, Qty, Rate from TABLEORDERITEM"));
                    // The next number follows the offline order.
                    Assert.Contains("txtOrder: KOT-3", app.Do("tap txtnewkot", "pick List 0", "tap btnview"));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void OfflineKotListsOpensSavesAndCancelsSavedOrders()
        {
            using (var app = new App())
            {
                app.LogIn();
                app.Do("network off");
                app.SaveOrder(1, 0, 0, 2);
                app.SaveOrder(2, 0, 1);
                // Both offline orders are listed, and spinner position 2 then filters to table T2.
                Assert.Contains("gridview: 2 rows\n  0: T1 | KOT-1 |", app.Do("tap txtOfflineKOT"));
                Assert.Contains("gridview: 1 rows\n  0: T2 | KOT-2 |", app.Do("pick spinnercategory 2"));
                Assert.Contains("txtOrder: KOT-2\ntxtTable: T2\ntxtCustomer: \ntxtAmount: 90\nspinnertable: \nlistView: 1 rows\n  0: 1 | Veg Soup_2 | 1 | 90 | 90", app.Do("pick gridview 0"));
                Assert.Contains("toast: Deleted", app.Do("tap btnCancel", "press Yes"));
                // Cancelling KOT-2 removes its header and its item line, leaving one row of each
                // for KOT-1.
                Assert.Equal(new[] { "KOT-1", "KOT-1" }, app.Local("select InvNo from TABLEORDER union all select InvNo from TABLEORDERITEM"));
                // Saving the reopened offline order online moves it to the server and removes it
                // from the phone.
                app.Do("network on", "up", "tap txtOfflineKOT", "pick gridview 0", "tap btnSave");
                Assert.Equal(new[] { "KOT-1|360" }, app.Query("SAMPLEKOT", "select InvNo, NetAmount from tblOrder"));
                Assert.Empty(app.Local("select InvNo from TABLEORDER"));
            }
        }

        [Fact]
        public void UploadSendsEverySavedOrderAndRefreshesTheNumbering()
        {
            using (var app = new App())
            {
                app.LogIn();
                app.Do("network off");
                app.SaveOrder(1, 0, 0, 2);
                // Category 2 item 0 is item 5 at rate 40, so 3 × 40 = 120.
                app.SaveOrder(2, 2, 0, 3);
                // Upload needs the network and refuses without it.
                Assert.Contains("toast: Please connect internet and try again", app.Do("tap txtUpload"));
                Assert.Contains("toast: Sync Done", app.Do("network on", "tap txtUpload"));
                Assert.Equal(new[] { "KOT-1|1|360|1|2|180", "KOT-2|2|120|5|3|40" }, app.Query("SAMPLEKOT",
                    "select InvNo, TableID, NetAmount, ItemID, Qty, Rate from tblOrder o join tblOrderItem i on i.InvID = o.InvID order by InvNo"));
                // After upload no local order rows are left, and the highest number, 2, is
                // recorded for voucher type 11.
                Assert.Empty(app.Local("select InvNo from TABLEORDER union all select InvNo from TABLEORDERITEM"));
                Assert.Equal(new[] { "2|11" }, app.Local("select MaxOrderNo, VoucherTypeID from TABLEORDERNO"));
                Assert.Contains("txtOrder: KOT-3", app.Do("tap txtnewkot", "pick List 0", "tap btnview"));
            }
        }

        [Fact]
        public void PendingKotListsOpensAndCancelsThisWaitersServerOrders()
        {
            using (var app = new App())
            {
                app.LogIn();
                app.SaveOrder(1, 0, 0, 2);
                app.SaveOrder(2, 0, 1);
                // KOT-9 belongs to another salesman (3), and it does not appear among the listed
                // orders.
                app.Query("SAMPLEKOT", "insert into tblOrder (InvNo, SortNumber, VchTypeID, InvDate, TableID, SalesmanID, NetAmount) values ('KOT-9', 9, 11, '14-Dec-2026 09:00:00', 1, 3, 50)");
                Assert.Contains("gridview: 2 rows\n  0: T2 | KOT-2 |", app.Do("tap txtPendingKOT"));
                // Spinner position 1 filters to table T1.
                Assert.Contains("gridview: 1 rows\n  0: T1 | KOT-1 |", app.Do("pick spinnercategory 1"));
                Assert.Contains("txtTable: T1\ntxtCustomer: \ntxtAmount: 360\nlistView: 1 rows\n  0: 1 | Paneer Tikka_1 | 2 | 180 | 360", app.Do("pick gridview 0"));
                Assert.Contains("has been canceled", app.Do("tap btnCancel", "press Yes"));
                // Cancelling marks the order as Cancelled on the server and does not delete it.
                Assert.Equal(new[] { "KOT-1|1", "KOT-2|0", "KOT-9|0" }, app.Query("SAMPLEKOT", "select InvNo, Cancelled from tblOrder order by InvNo"));
                Assert.Contains("gridview: 1 rows\n  0: T2 | KOT-2 |", app.Do("back"));
                app.Do("pick gridview 0");
                app.Query("SAMPLEKOT", "update tblOrder set Processed = 1 where InvNo = 'KOT-2'");
                // Once an order is marked Processed on the server, cancelling it is refused with a
                // toast.
                Assert.Contains("toast: Processed", app.Do("tap btnCancel", "press Yes"));
            }
        }

        [Fact]
        public void TableShiftMovesTheOrderOnlyToATableOfItsPriceList()
        {
            using (var app = new App())
            {
                app.LogIn();
                // Table position 2 is T2.
                app.SaveOrder(2, 0, 0);
                app.Do("tap txtTableshift", "pick gridview 0");
                Assert.Contains("Are you sure you want to shift the table of KOT-1?", app.Screen);
                Assert.Contains("[ ] AC1", app.Do("press Yes"));
                // AC1 uses another price list, so the move is refused.
                Assert.Contains("toast: Cant change the selected table.It belongs to another Pricelist", app.Do("tap AC1"));
                app.Query("SAMPLEKOT", "alter table tblOrder rename to tblOrderGone");
                // The error names tblorder in lower case, which shows the shift runs against the
                // server's order table.
                Assert.Contains("toast: Invalid object name 'tblorder'.", app.Do("tap T1"));
                app.Query("SAMPLEKOT", "alter table tblOrderGone rename to tblOrder");
                // After the move the list shows the order under T1, and its TableID on the server
                // is 1.
                Assert.Contains("toast: Table  T1  has been changed for the order 1", app.Do("tap T1"));
                Assert.Contains("gridview: 1 rows\n  0: T1 | KOT-1 |", app.Screen);
                Assert.Equal(new[] { "1" }, app.Query("SAMPLEKOT", "select TableID from tblOrder"));
            }
        }
    }
}
