/*
 * Stores and reads the delivery app's local data through one SQLite connection: activities, assets
 * and their readings, organisation assets, the session, logs, settings and a queue of outgoing
 * messages. The public methods wrap their work in a lock on the shared locker object before
 * touching the static connection. The private Core and NoDbTxn helpers expect the caller to
 * already hold that lock, and where noted, an open transaction. The constructor opens the
 * connection, creates the tables and sets the log threshold, which it then keeps in step with
 * SettingChangedEvent. Work bound for the server is written as MessageQ rows, which
 * GetMessageQtoProcess later reads back in priority order.
 */
using Newtonsoft.Json;
using Prism.Events;
using SQLite.Net;
using SQLite.Net.Interop;
using obbeRa;
using obbeRa.Services.Interfaces;
using SolneRenApiMessage = obbeRa.Models.DTO.ApiMessage<obbeRa.Models.DTO.solneRenMsg>;
using LogLevel = obbeRa.Models.DataModel.Log.LogLevel;
using obbeRa.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using obbeRa.Models.DataModel;
using obbeRa.Models.Events;
using obbeRa.Models.DTO;
using Acr.UserDialogs;
using System.Linq.Expressions;
using obbeRa.Resources;
using obbeRa.Components;

namespace bulkDelivery.Data
{
    public partial class DeliveryDb : IDeliveryDb
    {
        /// <summary>
        /// Minimum level a log entry must reach to be stored. It is parsed from app settings in the
        /// constructor, falls back to Info and is replaced whenever the "log_level" setting
        /// changes.
        /// </summary>
        LogLevel logLevel;

        /// <summary>
        /// Static, so every DeliveryDb instance shares one connection; each constructor call
        /// overwrites it with a new connection from ISQLite.
        /// </summary>
        static SQLiteConnection db;

        private readonly IAppSettings appSettings;
        private readonly IEventAggregator eventAggregator;
        private readonly ISQLite sQLite;

        #region Activity
        public List<Activity> GetActivities()
        {
            lock (locker)
            {
                // Sorted by EtaUTC ascending, earliest first.
                return db.Table<Activity>().OrderBy(a => a.EtaUTC).ToList();
            }
        }

        public Activity GetActivity(Guid refId)
        {
            lock (locker)
            {
                // Matches on ActivityRefId. Null when there is no match; more than one match makes
                // SingleOrDefault throw.
                return db.Table<Activity>().SingleOrDefault(a => a.ActivityRefId == refId);
            }
        }

        public void SaveActivity(Activity activity)
        {
            lock (locker)
            {
                // Inserts the row, or replaces an existing one with the same primary key.
                db.InsertOrReplace(activity);
            }
        }

        public List<Activity> GetActivitiesToSync()
        {
            lock (locker)
            {
                // Selects activities that are not rejected, not yet synced and have an RtaUTC
                // later than minDate.
                return db.Table<Activity>().Where(a => a.IsRejected == false && a.IsSynced == false && a.RtaUTC > minDate).ToList();
            }
        }

        /// <summary>
        /// The query is run into a list while the lock is still held.
        /// </summary>
        public IEnumerable<Activity> GetStartedActivities()
        {
            lock (locker)
            {
                return db.Table<Activity>().Where(l => l.RtaUTC > minDate).ToList();
            }
        }

        /// <summary>
        /// Sets IsSynced on the caller's object as well as in the row, so the caller's copy matches
        /// the database afterwards.
        /// </summary>
        public void MarkActivityPosted(Activity activity)
        {
            lock (locker)
            {
                activity.IsSynced = true;
                db.Update(activity);
            }
        }

        public bool RejectActivity(Activity activity, string rejectReason, DateTime rejectDate, out string message)
        {
            lock (locker)
            {
                message = "";
                // If the built message has an empty authToken, nothing is written and the method
                // returns false, leaving message as an empty string.
                var msg = solneRenMsg.Create3PLMessage(appSettings, Msgs.RejectActivity);
                if (!msg.authToken.IsEmpty)
                {
                    msg.messageData.Add("activityRefID", activity.ActivityRefId);
                    msg.messageData.Add("rejectAtDateUTC", rejectDate);
                    msg.messageData.Add("reason", rejectReason);

                    SolneRenApiMessage root = new SolneRenApiMessage(msg);

                    string msgData = JsonConvert.SerializeObject(root);

                    MessageQ msgQ = new MessageQ()
                    {
                        MsgData = msgData,
                        MsgType = "RejectActivity",

                    };

                    // This lock is on the same locker already held above; C# monitors are
                    // re-entrant, so the same thread simply enters it again.
                    lock (locker)
                    {
                        try
                        {
                            // The activity update and the queued RejectActivity message are
                            // committed together. On any exception both are rolled back, and the
                            // exception text goes back through message.
                            db.BeginTransaction();
                            db.Update(activity);
                            SaveMessageQCore(msgQ);
                            db.Commit();
                            return true;
                        }
                        catch (Exception e)
                        {
                            db.Rollback();
                            message = e.Message;
                            return false;
                        }
                    }
                }
                return false;
            }
        }

        public bool SaveAsset(Asset asset)
        {
            int result = 0;
            lock (locker)
            {
                // Looks up the stored row by AssetRefId and copies its ID onto the incoming asset,
                // so a known asset is updated in place rather than inserted a second time.
                var existingAsset = db.Table<Asset>().SingleOrDefault(a => a.AssetRefId == asset.AssetRefId);
                asset.ID = existingAsset?.ID ?? 0;
                if (asset.ID == 0)
                {
                    result = db.Insert(asset, typeof(Asset));
                }
                else
                {
                    result = db.Update(asset, typeof(Asset));
                }
            }
            // True when at least one row was inserted or updated.
            return result > 0;
        }

        public void DeleteAllOrgAssets()
        {
            lock (locker)
            {
                db.DeleteAll<OrgAsset>();
            }
        }

		public bool SaveOrgAsset(OrgAsset asset)
		{
            int result = 0;
            lock (locker)
            {
                // Unlike SaveAsset, this only checks the caller's ID. An OrgAsset with ID 0 is
                // always inserted, even if the same AssetID is already stored.
                if (asset.ID == 0)
                {
                    result = db.Insert(asset, typeof(OrgAsset));
                }
                else
                {
                    result = db.Update(asset, typeof(OrgAsset));
                }
            }
            return result > 0;
        }

        public OrgAsset GetOrgAssetByAssetId(string assetId)
		{
			lock (locker)
			{
				try
				{
					var result = db.Table<OrgAsset>().SingleOrDefault(oa => oa.AssetID == assetId);
					return result;
				}
				catch(InvalidOperationException)
				{
					// More than one OrgAsset with the same AssetID makes SingleOrDefault throw
					// InvalidOperationException, which is rethrown with a message naming the
					// duplicated AssetID.
					throw new Exception(string.Format(AppResources.Database_MultipleOrgAssetsWithSameAssetIdExceptionTextFormat, assetId));
				}
			}
		}

		public List<OrgAsset> GetOrgAssetsByDepotAndType(Guid? depotRefId, string assetType)
        {
			lock (locker)
			{
				// A null depotRefId leaves out the site filter, so matching types are returned
				// from every depot.
				var assets = depotRefId == null ?
					db.Table<OrgAsset>()
					: db.Table<OrgAsset>().Where(a => a.SiteRefId == depotRefId.Value);
				return assets.Where(a => a.Type == assetType).ToList();
			}
        }

        #region AssetReading

        /// <summary>
        /// A reading with ID 0 is inserted; any other ID updates that row.
        /// </summary>
        public bool SaveAssetReading(AssetReading reading)
        {
            int result = 0;
            lock (locker)
            {
                if (reading.ID == 0)
                {
                    result = db.Insert(reading, typeof(AssetReading));
                }
                else
                {
                    result = db.Update(reading, typeof(AssetReading));
                }
            }
            return result > 0;
        }

        public void SaveAssetReading(Guid assocObjectRefId, Guid assetRefId, double readingValue, DateTime readingTime, string readingType = "ASSET_READING", string comment = "")
        {
            AssetReading reading = null;
            lock (locker)
            {
                // An existing reading is identified by the combination of associated object,
                // reading type and asset.
                reading = db.Table<AssetReading>()
                .FirstOrDefault(r => r.AssociatedObjectRefId == assocObjectRefId
                    && r.ReadingType == readingType
                    && r.AssetRefId == assetRefId);
            }
            if (reading != null)
            {
                // Only ReadingValue is changed on an existing reading; its ReadingTime and Comment
                // stay as they were.
                reading.ReadingValue = readingValue;
                lock (locker)
                {
                    db.Update(reading, typeof(AssetReading));
                }
            }
            else
            {
                reading = new AssetReading()
                {
                    AssetRefId = assetRefId,
                    AssociatedObjectRefId = assocObjectRefId,
                    ReadingType = readingType,
                    ReadingValue = readingValue,
                    ReadingTime = readingTime,
                    Comment = comment,
                };
                lock (locker)
                {
                    db.Insert(reading, typeof(AssetReading));
                }
            }
        }

        public IEnumerable<AssetReading> GetAssetReadingsToSync()
        {
            lock (locker)
            {
                // Leaves out the default "ASSET_READING" type and anything already synced. The
                // query is returned without being run into a list.
                var result = db.Table<AssetReading>().Where(ar => ar.ReadingType != "ASSET_READING" && !ar.IsSynced);
                return result;
            }
        }
        #endregion

        #region Customer Assets
        public bool IsAssetTaggedWith(string assetId, string tag, out List<OrgAsset> taggedAssets)
        {
            lock (locker)
            {
                // Only the AssetRefId column is selected, so the returned OrgAsset objects carry
                // just that field. AssetID is matched case-insensitively by lowering both sides;
                // the tag name must match exactly.
                var query =
            @"SELECT AssetRefId FROM OrgAsset WHERE lower(AssetID) = ? AND AssetRefId in (SELECT AssociatedObjectRefId FROM Tag WHERE Name = ?)";
                taggedAssets = db.Query<OrgAsset>(query, assetId.ToLowerInvariant(), tag);
                return taggedAssets.Any();
            }
        }

		public IEnumerable<Asset> GetCustomerAssets(Guid customerRefId, string assetGroupingKey = null)
        {
            lock (locker)
            {
                return GetCustomerAssetsCore(customerRefId, assetGroupingKey);
            }
        }

		private IEnumerable<Asset> GetCustomerAssetsCore(Guid customerRefId, string assetGroupingKey = null)
		{
			IEnumerable<Asset> result;
			// A non-empty assetGroupingKey takes precedence and ignores customerRefId entirely,
			// comparing the key without regard to case.
			if (!string.IsNullOrEmpty(assetGroupingKey))
			{
				result = db.Table<Asset>().Where(a => a.AssetGroupingKey.ToLower() == assetGroupingKey.ToLower());
			}
			else
			{
				result = db.Table<Asset>().Where(a => a.CustomerRefId == customerRefId);
			}
			return result;
		}

		public void UpdateCustomerAssets(List<Asset> assets)
		{
			lock (locker)
			{
				try
				{
					// The paging helper inserts with its own transactions turned off, so this
					// transaction is what makes the whole batch succeed or roll back as one unit.
					db.BeginTransaction();
					UpdateCustomerAssetsNoDbTxn(assets);
					db.Commit();
				}
				catch
				{
					db.Rollback();
					throw;
				}
			}
		}

		/// <summary>
		/// Processes the list in pages of 200. For example, 450 assets give pages of 200, 200 and
		/// 50, and the fourth page is empty, which ends the loop.
		/// </summary>
		private void UpdateCustomerAssetsNoDbTxn(List<Asset> assets)
		{
			var bulkIdx = 0;
			using (new StopwatchTest($"UpdateCustomerAssetsNoDbTxn: Updating {assets.Count} assets"))
			{
				var currPage = assets.Skip(bulkIdx * 200).Take(200);
				while (currPage.Any())
				{
					var assetsToCreate = new List<Asset>();
					var tempAssetsForDeletion = new List<Asset>();

					var refIds = currPage.Select(a => a.AssetRefId).ToList();
					var foundAssets = db.Table<Asset>().Where(a => refIds.Contains(a.AssetRefId)).ToList();
					foreach (var asset in currPage)
					{
						// An asset whose AssetRefId is already stored is treated as a replacement:
						// its old row is deleted below and the new object is inserted.
						if (foundAssets.Any(a => a.AssetRefId == asset.AssetRefId))
						{
							tempAssetsForDeletion.Add(asset);
						}
						else
						{
							assetsToCreate.Add(asset);
						}
					}
					if (tempAssetsForDeletion.Any())
					{
						db.Execute($"DELETE FROM Asset WHERE AssetRefId IN ({string.Join(",", tempAssetsForDeletion.Select(a => $"'{a.AssetRefId}'"))})");

						// Deleted assets are added back to the insert list, so every asset on the
						// page ends up inserted once with its new values.
						assetsToCreate.AddRange(tempAssetsForDeletion);
					}

					// False turns off InsertAll's own transaction; the caller's transaction is
					// relied on instead.
					db.InsertAll(assetsToCreate, false);

					bulkIdx++;
					currPage = assets.Skip(bulkIdx * 200).Take(200);
				}
			}
		}

		#endregion

		#region ctor
		public DeliveryDb(ISQLite sQLite,
                          IAppSettings appSettings,
                          IEventAggregator eventAggregator)
        {
            this.sQLite = sQLite;
            this.appSettings = appSettings;
            this.eventAggregator = eventAggregator;

            // The connection must be set before InitTables runs, because InitTables uses it
            // straight away.
            db = sQLite.GetConnection();
            InitTables();

            // An unparseable LogLevel setting falls back to Info.
            if (!Enum.TryParse(appSettings.LogLevel, out logLevel))
            {
                logLevel = LogLevel.Info;
            }
            this.eventAggregator.GetEvent<SettingChangedEvent>().Subscribe(evt =>
            {
                // Only the "log_level" key is handled here. An unparseable new value resets the
                // threshold to Info; a valid one is written straight into logLevel by TryParse.
                if (evt.SettingKey == "log_level" && !Enum.TryParse(evt.NewSettingValue.ToString(), out logLevel))
                {
                    logLevel = LogLevel.Info;
                }
            });

        }

        public string CheckDatabaseIntegrity()
        {
            lock (locker)
            {
                string result = db.CreateCommand("PRAGMA integrity_check").ExecuteScalar<string>();
                return result;
            }
        }

        public string CreateBackup()
        {
            lock (locker)
            {
                string result = sQLite.CreateDatabaseBackup(db);
                return result;
            }
        }

        public void InitTables()
        {
            lock (locker)
            {
                // CreateTable with CreateFlags.None creates each table when it does not already
                // exist, so this is run on every construction.
                db.CreateTable<Session>(CreateFlags.None);
                db.CreateTable<Trip>(CreateFlags.None);
                db.CreateTable<Order>(CreateFlags.None);
                db.CreateTable<OrderDetail>(CreateFlags.None);
                db.CreateTable<Item>(CreateFlags.None);
                db.CreateTable<Log>(CreateFlags.None);
                db.CreateTable<Setting>(CreateFlags.None);
                db.CreateTable<Load>(CreateFlags.None);
                db.CreateTable<LoadDetail>(CreateFlags.None);
                db.CreateTable<MessageQ>(CreateFlags.None);
                db.CreateTable<Lookup>(CreateFlags.None);
                db.CreateTable<Preference>(CreateFlags.None);
                db.CreateTable<FuelVendor>(CreateFlags.None);
                db.CreateTable<Site>(CreateFlags.None);
                db.CreateTable<Inventory>(CreateFlags.None);
                db.CreateTable<InventoryLocation>(CreateFlags.None);
                db.CreateTable<InventoryTxn>(CreateFlags.None);
                db.CreateTable<Tag>(CreateFlags.None);
                db.CreateTable<Terminal>(CreateFlags.None);
                db.CreateTable<GpsEventLog>(CreateFlags.None);
                db.CreateTable<StickReading>(CreateFlags.None);
                db.CreateTable<AssetFillingRecord>(CreateFlags.None);
                db.CreateTable<Customer>(CreateFlags.None);
                db.CreateTable<CustomerContact>(CreateFlags.None);
                db.CreateTable<Asset>(CreateFlags.None);
                db.CreateTable<OrgAsset>(CreateFlags.None);
                db.CreateTable<AssetReading>(CreateFlags.None);
                db.CreateTable<Organization>(CreateFlags.None);
                db.CreateTable<Photo>(CreateFlags.None);
                db.CreateTable<Activity>(CreateFlags.None);
                db.CreateTable<CompartmentInventory>(CreateFlags.None);
                db.CreateTable<BolInventory>(CreateFlags.None);
                db.CreateTable<ProductCompatibilityMatrix>(CreateFlags.None);
                db.CreateTable<TerminalSupplier>(CreateFlags.None);
                db.CreateTable<DepotTerminal>(CreateFlags.None);
                db.CreateTable<LineItemTax>(CreateFlags.None);
                db.CreateTable<ProductBlendingMatrix>(CreateFlags.None);
                db.CreateTable<MobileForm>(CreateFlags.None);
                db.CreateTable<EntityPhoto>(CreateFlags.None);

                // Delete synced photos on every startup
                try
                {
                    // Any failure while deleting photos is swallowed, so startup continues even if
                    // this delete fails.
                    db.Execute("DELETE FROM Photo WHERE Synced = '1'");
                }
                catch
                {
                    // There is nothing we want to do with the error.
                }
            }
        }

        #endregion

        public bool InitDb()
        {
            bool initialized = false;
            // GetSession creates and saves a Session when none is stored, so calling this also
            // makes sure a session row exists.
            if (GetSession() != null)
            {
                initialized = true;
            }

            return initialized;
        }

        public IEnumerable<T> GetTable<T>() where T : class
        {
            lock (locker)
            {
                // The table is returned as a sequence; rows are read when the caller enumerates
                // it.
                return db.Table<T>().AsEnumerable();
            }
        }

        public IEnumerable<T> GetTable<T>(Expression<Func<T, bool>> predicate) where T : class
        {
            lock (locker)
            {
                // The predicate is applied to the query, and the filtered query is returned for
                // the caller to enumerate.
                return db.Table<T>().Where(predicate);
            }
        }


        public int BulkInsert<T>(IList<T> items, bool useTransaction = true)
        {
            lock (locker)
            {
                // With useTransaction true, the whole list is inserted in a single transaction.
                // The return value is what InsertAll returns for the items.
                return db.InsertAll(items, typeof(T), useTransaction);
            }
        }

        public int BulkUpdate<T>(IList<T> items, bool useTransaction = true)
        {
            lock (locker)
            {
                return db.UpdateAll(items, useTransaction);
            }
        }

        public int Reload<T>(IList<T> items)
        {
            lock (locker)
            {
                // Every row of T is removed first. The new items are then inserted inside
                // InsertAll's own transaction.
                db.DeleteAll<T>();
                return db.InsertAll(items, typeof(T), true);
            }
        }

        public int Delete<T>(T entity)
        {
            lock (locker)
            {
                return db.Delete(entity);
            }
        }

        public Session GetSession()
        {
            lock (locker)
            {
                // Check to see if a session object exists, this should be the only object in this table
                var session = db.Table<Session>().FirstOrDefault();
                if (session == null)
                {
                    session = new Session();
                    SaveSession(session);
                }
                return session;
            }
        }

        public int SaveSession(Session session)
        {
            lock (locker)
            {
                // An existing session (non-zero ID) is updated and its ID returned; a new one
                // returns what db.Insert returns.
                if (session.ID != 0)
                {
                    db.Update(session);
                    return session.ID;
                }
                else
                {
                    return db.Insert(session);
                }
            }
        }

        public virtual int SaveLog(Log log)
        {
            lock (locker)
            {
                // Drops entries below the current threshold and returns 0. For example, with
                // logLevel 2 and log.Level 1, 2 > 1, so the entry is not stored.
                if (logLevel > log.Level)
                {
                    return 0;
                }

                return db.Insert(log);
            }
        }

        public virtual int SaveLog(string logmsg, LogLevel level)
        {
            lock (locker)
            {
                return SaveLogCore(logmsg, level);
            }
        }

        public virtual int SaveLog(LogLevel level, string logmsg, params object[] parameters)
        {
            lock (locker)
            {
                // string.Format runs before the level check, so a format string that does not
                // match its parameters throws FormatException even when the entry would be
                // dropped.
                return SaveLogCore(string.Format(logmsg, parameters), level);
            }
        }

        /// <summary>
        /// Callers must already hold locker. A SQLiteException during the insert is swallowed and
        /// reported as 0, the same value returned for a dropped entry.
        /// </summary>
        private int SaveLogCore(string logmsg, LogLevel level)
        {
            if (logLevel > level)
            {
                return 0;
            }
            try
            {
                return db.Insert(new Log
                {
                    ChangeStamp = DateTime.UtcNow,
                    Level = level,
                    Msg = logmsg,
                });
            }
            catch (SQLiteException)
            {
                return 0;
            }
        }

        public IEnumerable<Log> GetLogs(DateTimeOffset startTime, DateTimeOffset endTime, LogLevel level = LogLevel.Info, string filter = "")
        {

            lock (locker)
            {
                // Keeps entries at or above level with a ChangeStamp from startTime inclusive up
                // to endTime exclusive. The query is returned without being run into a list.
                var query = db.Table<Log>().Where(l => l.Level >= level && l.ChangeStamp >= startTime && l.ChangeStamp < endTime);
                if (!string.IsNullOrEmpty(filter))
                {
                    // Case-insensitive substring match, done by upper-casing both the message and
                    // the filter.
                    query = query.Where(l => l.Msg.ToUpper().Contains(filter.ToUpper()));
                }

                return query;
            }
        }

        public int DeleteAllLogs()
        {
            lock (locker)
            {
                return db.DeleteAll<Log>();
            }
        }

        public string GetSetting(string settingsKey)
        {
            lock (locker)
            {
                // Returns null when the key is absent; more than one row with the same key makes
                // SingleOrDefault throw.
                return db
                    .Table<Setting>()
                    .Where(s => s.Key == settingsKey)
                    .Select(s => s.SettingValue)
                    .SingleOrDefault();
            }
        }

        public void SaveSetting(string settingKey, string settingvalue)
        {
            lock (locker)
            {
                // Upserts by Key: an existing row has its value overwritten, otherwise a new row
                // is inserted.
                var setting = db.Table<Setting>().SingleOrDefault(s => s.Key == settingKey);
                if (setting != null)
                {
                    setting.SettingValue = settingvalue;
                    db.Update(setting);
                }
                else
                {
                    db.Insert(new Setting
                    {
                        Key = settingKey,
                        SettingValue = settingvalue,
                    });
                }
            }
        }

        public void SaveMessageQ(MessageQ msg)
        {
            lock (locker)
            {
                SaveMessageQCore(msg);
            }
        }

        /// <summary>
        /// Callers must already hold locker. RejectActivity calls this inside its transaction so
        /// the message commits together with the activity update.
        /// </summary>
        private void SaveMessageQCore(MessageQ msg)
        {
            if (msg.ID != 0)
            {
                db.Update(msg);
            }
            else
            {
                db.Insert(msg);
            }
        }

        public void DeleteMessageQ(MessageQ msg)
        {
            lock (locker)
            {
                db.Delete(msg);
            }
        }

        public List<MessageQ> GetMessageQtoProcess()
        {
            lock (locker)
            {
                // Unposted messages, lowest Priority value first, with ties broken by oldest
                // CreatedAt. The list is built while the lock is held.
                return db.Table<MessageQ>().Where(m => m.IsPosted == false)
                         .OrderBy(x => x.Priority)
                         .ThenBy(x => x.CreatedAt)
                         .ToList();
            }

        }
        #endregion
    }
}
