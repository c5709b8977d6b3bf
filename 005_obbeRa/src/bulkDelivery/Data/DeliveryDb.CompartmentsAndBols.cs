/*
 * Reads and writes compartment and BOL inventory, item records and loads through the shared SQLite
 * connection `db`. Every public member that touches `db` takes the shared `locker` first, so
 * callers on different threads never use the connection at the same time. The compartment queries
 * left-join inventory rows to `Item` rows, and the adjustment query also joins `Inventory` rows,
 * so a compartment keeps its row even when no product matches. `SaveItem` finds any existing row
 * through `GetItem`, then either updates it by its ID or inserts a new one. `SaveLoad` writes a
 * load, its details and optional inventory transactions inside one database transaction, and logs
 * and rolls back on any exception.
 */
using SQLite.Net;
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using Prism.Mvvm;
using obbeRa;
using obbeRa.Models;
using obbeRa.Models.DataModel;
using obbeRa.Models.ViewModels;
using DTO = obbeRa.Models.DTO;
using obbeRa.Services.Interfaces;

namespace bulkDelivery.Data
{
  public partial class DeliveryDb : IDeliveryDb
  {
    /// <summary>
    /// Rows with a negative quantity are always dropped, and zero-quantity rows are kept only when
    /// `includeEmpty` is true. `Product` is null when no `Item` shares the `ItemRefId`. `Distinct`
    /// relies on the view model's own equality.
    /// </summary>
    public List<CompartmentViewModel> GetCompartments(bool includeEmpty = false)
    {
      lock (locker)
      {
        return db.Table<CompartmentInventory>()
                 .GroupJoin(db.Table<Item>(),
                       ld => ld.ItemRefId,
                       i => i.ItemRefId,
                       (ld, ldi) => new { ld, ldi })
                   .Where(a => a.ld.Quantity >= 0)
                   .SelectMany(a => a.ldi.DefaultIfEmpty(), (a, subitem) => new CompartmentViewModel() { ItemRefId = a.ld.ItemRefId, Compartment = a.ld.Compartment, Product = subitem, Quantity = a.ld.Quantity, OriginalQuantity = a.ld.Quantity })
                 .Where(c => !string.IsNullOrWhiteSpace(c.Compartment)) // Due to the LEFT OUTER JOIN above, sometimes we get entries with an empty compartment
                                                                        .Where(c => includeEmpty || c.Quantity > 0)
                                                                        .Distinct()
                                                                        .ToList();
      }
    }
    public void UpdateCompartmentInventory(CompartmentInventory inv)
    {
      lock (locker)
      {
        // The stamp is set just before the write, so every insert or replace records when it
        // happened. `InsertOrReplace` overwrites the row that has the same primary key.
        inv.ChangeStamp = DateTimeOffset.Now;
        _ = db.InsertOrReplace(inv);
      }
    }
    public List<CompartmentInventory> GetCompartmentInventoriesForItem(Guid itemRefId)
    {
      lock (locker)
      {
        return db.Table<CompartmentInventory>().Where(c => c.ItemRefId == itemRefId).ToList();
      }
    }
    /// <summary>
    /// Only quantities above zero count here, unlike the `&gt;= 0` used elsewhere. Example: a
    /// compartment holding 5 units of an item with no `Item` row, but with an `Inventory` row, gets
    /// a `Product` built from the `Inventory` fields. With neither row, `Product` carries only the
    /// `ItemRefId`. Several `Inventory` rows for one item multiply the results, and the custom
    /// comparer collapses those copies before sorting by compartment.
    /// </summary>
    public List<InventoryAdjustmentItemViewModel> GetCompartmentInventoryForAdjustment(Guid vehicleRefId)
    {
      lock (locker)
      {
        return db.Table<CompartmentInventory>()
             .GroupJoin(db.Table<Item>(),
                       ld => ld.ItemRefId,
                       i => i.ItemRefId,
                       (ld, ldi) => new { ld, ldi })
             .GroupJoin(db.Table<Inventory>(),
                  a => a.ld.ItemRefId,
                  inv => inv.ItemRefID,
                  (a, ldinv) => new { a, ldinv })
             .Where(a => a.a.ld.Quantity > 0)
             .SelectMany(a => a.a.ldi.DefaultIfEmpty(),
                       (a, subitem) => new { a, subitem })
             .SelectMany(a => a.a.ldinv.DefaultIfEmpty(),
                         (a, invitem) => new InventoryAdjustmentItemViewModel()
                         {
                           Compartment = a.a.a.ld.Compartment,
                           QuantityOnHand = a.a.a.ld.Quantity,
                           OriginalQtyOnHand = a.a.a.ld.Quantity,
                           Product = a.subitem ?? (invitem == null ? new Item() { ItemRefId = a.a.a.ld.ItemRefId } : new Item()
                           {
                             ItemRefId = invitem.ItemRefID,
                             ItemId = invitem.ItemID,
                             Description = invitem.ItemDescription,
                             Uom = invitem.Uom
                           })
                         })
                 .Distinct(new InventoryAdjustmentViewModelEqualityComparer())
                 .OrderBy(c => c.Compartment).ToList();
      }
    }

    /// <summary>
    /// A null `itemRefId` empties the whole table. Otherwise a parameterized delete removes only
    /// that item's rows.
    /// </summary>
    public void ClearCompartments(Guid? itemRefId = null)
    {
      lock (locker)
      {
        if (itemRefId == null)
        {
          _ = db.DeleteAll<CompartmentInventory>();
        }
        else
        {
          _ = db.Execute("DELETE FROM CompartmentInventory WHERE ItemRefId = ?", itemRefId.Value);
        }
      }
    }
    /// <summary>
    /// Results come back with the oldest `OpenDate` first. Negative quantities are always excluded,
    /// and zero is included only with `includeEmpty`.
    /// </summary>
    public List<BolViewModel> GetBols(bool includeEmpty = false)
    {
      lock (locker)
      {
        var list = db.Table<BolInventory>()
                      .Where(ld => ld.Quantity >= 0)
                      .OrderBy(ld => ld.OpenDate)
                      .Select(ld => new BolViewModel() { ItemRefId = ld.ItemRefId, BOLNumber = ld.BOLNumber, Quantity = ld.Quantity, OpenDate = ld.OpenDate })
                      .Where(b => includeEmpty || b.Quantity > 0)
                      .ToList();
        return list;
      }
    }
    public List<BolViewModel> GetBolNumbers(Guid itemRefId, bool getEmptyBols)
    {
      lock (locker)
      {
        var query = db.Table<BolInventory>()
                 .Where(ld => ld.ItemRefId == itemRefId && ld.Quantity >= 0)
                 .OrderBy(ld => ld.OpenDate)
                 .Select(ld => new BolViewModel() { ItemRefId = ld.ItemRefId, BOLNumber = ld.BOLNumber, Quantity = ld.Quantity, OpenDate = ld.OpenDate });

        if (!getEmptyBols)
        {
          query = query.Where(b => b.Quantity > 0);
        }

        var list = new List<BolViewModel>();
        // The retain BOL's name comes from preferences, with the app default used when none is
        // stored.
        var retainBolName = GetPreferenceValueCore<string>(AppConstants.g_RETAIN_BOL_PREFERENCE_KEY, AppConstants.g_RETAIN_BOL_DEFAULT_VALUE);
        // Blank BOL numbers and the retain BOL are filtered out here. `Distinct` runs in memory
        // after the first `ToList`.
        list = query.Where(b => !string.IsNullOrEmpty(b.BOLNumber) && b.BOLNumber != retainBolName).ToList().Distinct().ToList();
        // The retain BOL passes the same quantity filter as the others. If it exists it is placed
        // first. Example: BOLs A and B plus retain BOL R give R, A, B.
        var retainBol = query.FirstOrDefault(b => b.BOLNumber == retainBolName);
        if (retainBol != null)
        {
          list.Insert(0, retainBol);
        }

        return list;
      }
    }

    public void UpdateBolInventory(BolInventory inv)
    {
      lock (locker)
      {
        _ = db.InsertOrReplace(inv);
      }
    }

    public List<BolInventory> GetBolInventoriesForItem(Guid itemRefId)
    {
      lock (locker)
      {
        return db.Table<BolInventory>().Where(c => c.ItemRefId == itemRefId).OrderBy(c => c.OpenDate).ToList();
      }
    }

    public void ClearBols(Guid? itemRefId = null)
    {
      lock (locker)
      {
        if (itemRefId == null)
        {
          _ = db.DeleteAll<BolInventory>();
        }
        else
        {
          _ = db.Execute("DELETE FROM BolInventory WHERE ItemRefId = ?", itemRefId.Value);
        }
      }
    }

    public void DeleteAllItems()
    {

      lock (locker)
      {
        _ = db.DeleteAll<Item>();
      }
    }

    public Item GetItem(Guid itemRefId)
    {
      lock (locker)
      {
        // `SingleOrDefault` throws if two `Item` rows share the `ItemRefId`.
        var item = db.Table<Item>().SingleOrDefault(i => i.ItemRefId == itemRefId);

        if (item == null)
        {
          // When no `Item` row exists, an unsaved `Item` is built from the first matching
          // `Inventory` row. If neither exists the result is null.
          var invItem = db.Table<Inventory>().FirstOrDefault(i => i.ItemRefID == itemRefId);
          return invItem != null ? new Item()
          {
            ItemRefId = itemRefId,
            ItemId = invItem.ItemID,
            Description = invItem.ItemDescription,
            Uom = invItem.Uom,
            ItemGroupName = invItem.ItemGroup,
            ItemSubGroupName = invItem.ItemSubGroup
          } : null;
        }
        return item;
      }
    }

    public int SaveItem(Item item)
    {
      // The lookup includes the `Inventory` fallback, and `GetItem` takes the lock itself.
      var dbItem = GetItem(item.ItemRefId);

      lock (locker)
      {
        return SaveItemCore(dbItem, item);
      }
    }

    public int SaveItem(DTO.ProductDTO dto)
    {
      var tempItem = new Item(dto);
      var dbItem = GetItem(tempItem.ItemRefId);

      lock (locker)
      {
        return SaveItemCore(dbItem, tempItem);
      }
    }

    private int SaveItemCore(Item dbItem, Item newItem)
    {

      // A missing row, or one whose ID has no value, leads to an insert. Otherwise `newItem` takes
      // over the stored ID so that `Update` targets that existing row.
      if (dbItem == null || !dbItem.ID.HasValue)
      {
        // If the item does not exist, just insert it
        return db.Insert(newItem);
      }
      else
      {
        // If the item does exist, and we want to update it, make sure we have the right ID property set
        newItem.ID = dbItem.ID.Value;
        return db.Update(newItem);
      }
    }
    public string GetUOMForItem(Guid itemRefId)
    {
      lock (locker)
      {
        var invItem = db.Table<Inventory>().FirstOrDefault(i => i.ItemRefID == itemRefId);
        var item = db.Table<Item>().FirstOrDefault(i => i.ItemRefId == itemRefId);
        var orderDetail = db.Table<OrderDetail>().FirstOrDefault(d => d.ItemRefId == itemRefId);
        var loadDetail = db.Table<LoadDetail>().FirstOrDefault(d => d.ItemRefId == itemRefId);
        // The UOM is chosen in this priority: `Item`, then `OrderDetail`, then `LoadDetail`, then
        // `Inventory`, and finally an empty string. All four tables are queried even when an
        // earlier one already matches.
        var uom = item?.Uom ?? orderDetail?.Uom ?? loadDetail?.Uom ?? invItem?.Uom ?? "";
        return uom;
      }
    }

    public virtual bool SaveLoad(Load load, out int loadId, List<InventoryTxn> transactions = null)
    {
      // `loadId` starts as the existing ID, or 0 for a new load. If the insert fails before the ID
      // is read, it stays 0.
      loadId = load.ID ?? 0;
      lock (locker)
      {
        try
        {
          _ = db.BeginTransaction();
          if (load.ID.HasValue)
          {
            _ = db.Update(load);
          }
          else
          {
            // For a new load, `ServerChangeStamp` starts equal to `ChangeStamp`.
            load.ServerChangeStamp = load.ChangeStamp;
            _ = db.Insert(load);
            // `last_insert_rowid()` on the same connection returns the row ID just assigned to the
            // inserted load.
            loadId = db.ExecuteScalar<int>("select last_insert_rowid() from load");
          }

          foreach (var loadDetail in load.LoadDetails)
          {
            SaveLoadDetailCore(loadDetail);
          }

          if (transactions != null)
          {
            // This variant does not open its own transaction, so its writes commit or roll back
            // together with the load and its details.
            ProcessInventoryTransactionsCoreNoDbTxn(transactions, true);
          }

          _ = db.Commit();
          return true;
        }
        catch (Exception ex)
        {
          SaveLogCore("Could not save load with ticket " + load.TicketId + ": " + ex.Message, Log.LogLevel.ERROR);
          _ = db.Rollback();
          return false;
        }
      }
    }

    /// <summary>
    /// This method takes no lock, so callers must already hold `locker`, as `SaveLoad` and
    /// `SaveLoadDetail` do.
    /// </summary>
    private void SaveLoadDetailCore(LoadDetail detail)
    {
      _ = db.InsertOrReplace(detail);
    }

    public void SaveLoadDetail(LoadDetail detail)
    {
      lock (locker)
      {
        SaveLoadDetailCore(detail);
      }
    }

    public IEnumerable<Load> GetStartedLoads()
    {
      lock (locker)
      {
        // A load counts as started when its `Rta` is later than `minDate`.
        return db.Table<Load>().Where(l => l.Rta > minDate).ToList();
      }
    }
  }
}
