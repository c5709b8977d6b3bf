/*
 * Assembles a ReceiptContext for printing a delivery receipt from one order. BuildContext reloads
 * the order, decides whether pricing and undelivered assets are shown, and splits details into
 * products and service charges. It then merges each product's asset filling records, either per
 * unit number or per asset, through the grouping helpers, which also attach each record's readings
 * from the database. Finally it derives times, delivered total, ticket number, meter blocks and
 * the depot address. The helpers replace AssetFillingRecords on the reloaded order's own detail
 * objects, so the context's order carries the merged records.
 */
using obbeRa.Components.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using obbeRa.Services.Interfaces;
using obbeRa.Models.DataModel;
using obbeRa.Models.Printing;
using obbeRa.Resources;
using MoreLinq;

namespace obbeRa.Services;

public class ReceiptContextBuilder : IReceiptContextBuilder
{
    private readonly IDeliveryDb database;
    private readonly IPODHelpers podHelpers;
    private readonly IAppSettings settings;

    public ReceiptContextBuilder(IDeliveryDb database, IPODHelpers podHelpers, IAppSettings settings)
    {
        this.database = database;
        this.podHelpers = podHelpers;
        this.settings = settings;
    }

    /// <summary>
    /// The passed order supplies customer flags, times, order number and the raw filling records
    /// used for start time and ticket number. The reloaded copy `o` supplies the details that are
    /// sorted, grouped and printed.
    /// </summary>
    public ReceiptContext BuildContext(Order order, string version = "0")
    {
        var context = new ReceiptContext(AppResources.Culture, true);

        // load up the org
        var org = database.GetOrg();

        context.Org = org;

        // load up the order
        var o = database.GetOrder(order.OrderRefId, false);

        // Any of the three sources turns pricing on, but a pricing error always turns it off; a
        // later step can still clear it.
        context.ShowPricing = (podHelpers.ShouldShowPriceOnPOD(order.CustomerRefId) || order.ShowPrice || order.IsRequiredCod) && !order.PricingError;
        // Sorting by LineNum keeps products and service charges in line order, because both are
        // filtered from this list.
        o.OrderDetails.Sort((a, b) => a.LineNum.CompareTo(b.LineNum));
                
        context.PrintUndeliveredAssets = podHelpers.ShouldPrintUndeliveredAssetsOnReceipt(o.CustomerRefId);
        if (context.PrintUndeliveredAssets)
        {
            var units = new List<Asset>();

            foreach (var od in o.OrderDetails)
            {
                // Each detail passes its distinct filled asset ids, and only assets not flagged
                // AlreadyFilled are kept.
                var itemUnits = podHelpers.GetUndeliveredAssets(o.CustomerRefId, od.ItemSubGroupName,
                        od.AssetFillingRecords.Where(afr => afr.AssetRefId != null).Select(afr => afr.AssetRefId.Value).Distinct())
                    .Where(a => !a.AlreadyFilled);
                units.AddRange(itemUnits);
            }

            // The same asset can come back under several details, so one entry per AssetRefId is
            // kept before ordering by AssetID.
            context.UndeliveredAssets = units.DistinctBy(r => r.AssetRefId).OrderBy(r => r.AssetID).ToList();   
        }

        if (o.OrderDetails?.Any() == true)
        {
            var groupByUnitNumber = podHelpers.ShouldGroupAssetsByUnitNumber(order.CustomerRefId);

            // Service items are left out of products here and collected separately as
            // ServiceCharges below.
            var detailsCopy = o.OrderDetails
                .Where(d => !podHelpers.IsServiceItem(d.ItemGroupName))
                .ToList();

            if (groupByUnitNumber)
            {
                o.Products = GetDetailsGroupedByUnitNumber(detailsCopy);
            }
            else
            {
                o.Products = GetDetailsGroupedByTank(detailsCopy);
            }

            o.Products.ForEach(d => d.Taxes.Sort(new TaxLineComparer()));
            o.ServiceCharges = o.OrderDetails.Where(d => podHelpers.IsServiceItem(d.ItemGroupName)).ToList();
        }

        // Pricing also needs every product priced above zero; one product at 0 hides all prices.
        context.ShowPricing &= o.Products.All(d => d.ItemPrice > 0M);
        context.Order = o;
        context.Trip = database.GetTrip();

        // Arrival falls back from Rta to Eta to now. StartTime begins equal to it and is replaced
        // by the earliest fill start when any fill exists.
        context.ArriveTime = context.StartTime = (order.Rta ?? order.Eta ?? DateTime.Now).ToLocalTime();
        var fillingRecords = order.OrderDetails.SelectMany(d => d.AssetFillingRecords ?? Enumerable.Empty<AssetFillingRecord>());

        if (fillingRecords.Any())
        {
            context.StartTime = fillingRecords.Min(r => r.StartTime).ToLocalTime();    
        }

        context.DepartTime = (order.Rtd ?? DateTime.Now).ToLocalTime();
        context.TotalDeliveredQuantity = o.Products.Sum(d => d.ResolvedDeliveredQuantity ?? 0);
        // After sorting by MeterSaleNumber, the first record's number becomes the ticket; with no
        // records or no number there, the order number is used.
        context.TicketNumber = order.OrderDetails.SelectMany(d => d.AssetFillingRecords ?? Enumerable.Empty<AssetFillingRecord>()).OrderBy(r => r.MeterSaleNumber).FirstOrDefault()?.MeterSaleNumber?.ToString();
        
        if (string.IsNullOrEmpty(context.TicketNumber))
        {
            context.TicketNumber = order.OrderNo;
        }

        // This covers every detail, service items included. Each distinct meter-block reading's
        // comment is split into lines, giving one line list per block.
        foreach (var detail in context.Order.OrderDetails)
        {
            var meterBlocks = database.GetTable<AssetReading>().Where(ar =>
                ar.AssociatedObjectRefId == detail.DetailRefId && ar.ReadingType == "METER_BLOCK").Distinct(new MeterBlockEqualityComparer());

            detail.MeterBlocks = meterBlocks.Select(b => b.Comment.Split(Environment.NewLine, StringSplitOptions.None).ToList())
                .ToList();
        }

        var depot = database.GetSiteByRefId(context.Trip.DepotRefId);
        // When the trip's depot isn't found, a site is built from the org's address so the receipt
        // still has one.
        context.Depot = depot ?? new Site
        {
            Address1 = org.Addr1,
            Address2 = org.Addr2,
            City = org.City,
            State = org.State,
            Zip = org.Zip
        };

        return context;
    }

    /// <summary>
    /// Details with null filling records are dropped from the products. Records are merged only
    /// when every one has an AssetRefId; otherwise they are kept unmerged.
    /// </summary>
    private List<OrderDetail> GetDetailsGroupedByUnitNumber(List<OrderDetail> details)
    {
        var detailsGroupedByUnitNum = new List<OrderDetail>();

        foreach (var detail in details)
        {
            if (detail.AssetFillingRecords != null)
            {
                var groupByUnit = detail.AssetFillingRecords.All(f => f.AssetRefId != null);
                if (groupByUnit)
                {
                    var filledUnitsGroupedByUnitNumber = GroupFillsByUnitNumber(detail.AssetFillingRecords);
                    detail.AssetFillingRecords = filledUnitsGroupedByUnitNumber;
                }

                detailsGroupedByUnitNum.Add(detail);
            }
        }

        return detailsGroupedByUnitNum;
    }

    /// <summary>
    /// Each record first gets its readings with a separate query. Records are then ordered by start
    /// time and grouped by UnitNumber, or CustomerAssetId when that is empty. Each group becomes
    /// one new record keyed by that value, with AssetRefId set to Guid.Empty. Because GroupBy keeps
    /// first-seen order, groups follow their earliest fill, and the barcode and description come
    /// from that fill. For example, unit "12" filled with 40 and then 60 gives one record with
    /// quantity 100, the first start and the last end.
    /// </summary>
    public List<AssetFillingRecord> GroupFillsByUnitNumber(List<AssetFillingRecord> units)
    {
        units.ForEach(u => {
            var readings = database.GetTable<AssetReading>(r => r.AssociatedObjectRefId == u.AssetFillingRecordRefId).ToList();
            u.AssetReadings = readings.ConvertAll(input => new Tuple<string, double>(input.ReadingType.SafeSubstring(15), input.ReadingValue));
        });

        var groupedUnits = units.OrderBy(f => f.StartTime)
            .GroupBy(f => !string.IsNullOrEmpty(f.UnitNumber) ? f.UnitNumber : f.CustomerAssetId);

        var checkerAssetFillingRecords = new List<AssetFillingRecord>();

        foreach (var group in groupedUnits)
        {
            var combineAssetFillingRecord = new AssetFillingRecord
            {
                AssetFillingRecordRefId = Guid.NewGuid(),
                AssetRefId = Guid.Empty,
                CustomerAssetId = group.Key,
                UnitNumber = group.Key,
                AssetBarcode = group.FirstOrDefault()?.AssetBarcode,
                AssetDescription = group.FirstOrDefault()?.AssetDescription,
                StartTime = group.Min(f => f.StartTime).ToLocalTime(),
                EndTime = group.Max(f => f.EndTime).ToLocalTime(),
                Quantity = group.Sum(f => f.Quantity),
                IsManual = group.Any(f => f.IsManual),
                AssetReadings = group.SelectMany(g => g.AssetReadings).ToList()
            };

            checkerAssetFillingRecords.Add(combineAssetFillingRecord);
        }

        return checkerAssetFillingRecords;
    }

    /// <summary>
    /// Records are sorted by start time before grouping, so merged records and their first-member
    /// fields follow the earliest fill.
    /// </summary>
    private List<OrderDetail> GetDetailsGroupedByTank(List<OrderDetail> details)
    {
        var detailsGroupedByTank = new List<OrderDetail>();

        foreach (var detail in details)
        {
            if (detail.AssetFillingRecords != null)
            {
                detail.AssetFillingRecords = detail
                    .AssetFillingRecords
                    .OrderBy(r => r.StartTime)
                    .ToList();

                var groupByUnit = detail.AssetFillingRecords.All(f => f.AssetRefId != null);

                if (groupByUnit)
                {
                    var filledUnitsGroupedByTank = GroupFillsByTank(detail.AssetFillingRecords);
                    detail.AssetFillingRecords = filledUnitsGroupedByTank;
                }

                detailsGroupedByTank.Add(detail);
            }
        }

        return detailsGroupedByTank;
    }

    /// <summary>
    /// The logic matches grouping by unit number, but groups by AssetRefId and keeps the real asset
    /// id and the first member's identifiers. There is no sorting inside, so the input order
    /// decides which record counts as first.
    /// </summary>
    public List<AssetFillingRecord> GroupFillsByTank(List<AssetFillingRecord> units)
    {
        units.ForEach(u => {
            var readings = database.GetTable<AssetReading>(r => r.AssociatedObjectRefId == u.AssetFillingRecordRefId).ToList();
            u.AssetReadings = readings.ConvertAll(input => new Tuple<string, double>(input.ReadingType.SafeSubstring(15), input.ReadingValue));
        });

        var groupedUnits = units.GroupBy(f => f.AssetRefId);

        var checkerAssetFillingRecords = new List<AssetFillingRecord>();

        foreach (var group in groupedUnits)
        {
            var combineAssetFillingRecord = new AssetFillingRecord
            {
                AssetFillingRecordRefId = Guid.NewGuid(),
                AssetRefId = group.Key,
                CustomerAssetId = group.FirstOrDefault()?.CustomerAssetId,
                UnitNumber = group.FirstOrDefault()?.UnitNumber,
                AssetBarcode = group.FirstOrDefault()?.AssetBarcode,
                AssetDescription = group.FirstOrDefault()?.AssetDescription,
                StartTime = group.Min(f => f.StartTime).ToLocalTime(),
                EndTime = group.Max(f => f.EndTime).ToLocalTime(),
                Quantity = group.Sum(f => f.Quantity),
                IsManual = group.Any(f => f.IsManual),
                AssetReadings = group.SelectMany(g => g.AssetReadings).ToList()
            };

            checkerAssetFillingRecords.Add(combineAssetFillingRecord);
        }

        return checkerAssetFillingRecords;
    }
}
