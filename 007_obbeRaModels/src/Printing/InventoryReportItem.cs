/*
 * Describes one inventory line for a printed report and derives its printable quantities and text.
 * ResolvedQuantity uses the sum of the compartment quantities when any compartment is listed, and
 * QtyOH otherwise. It then adds QtyToLoad when ShowFutureLoads is set. OverShort subtracts
 * QtyOnRoute from that result. BolString and CompartmentString format their lists as localized,
 * comma-joined text, and return an empty string when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using obbeRa.Models.DataModel;
using obbeRa.Models.Resources;
using obbeRa.Components.Extensions;
using System.Globalization;

namespace obbeRa.Models.Printing
{
	public class InventoryReportItem
	{
		public InventoryReportItem(CultureInfo culture)
		{
			Compartments = new List<CompartmentInventory>();
			BOLs = new List<BolInventory>();

			// The culture is assigned on the AppResources type itself, so it is shared state: it
			// changes resource lookups everywhere, and the most recently constructed item decides
			// it.
			AppResources.Culture = culture;
		}

		public Guid ItemRefId { get; set; }
		public string ItemID { get; set; }
		public string ItemDescription { get; set; }
		public string Group { get; set; }
		public string SubGroup { get; set; }

		public double QtyOH { get; set; }

		public double QtyToLoad { get; set; }
		

		public bool ShowFutureLoads { get; set; }

		public double ResolvedQuantity
		{
			get
			{
				double onHand = 0;

				// Compartment totals take precedence over QtyOH whenever at least one compartment
				// exists; for example, compartments of 100 and 50 give 150 even if QtyOH is 200.
				if (Compartments.Any())
				{
					onHand = Convert.ToDouble(Compartments.Sum(c => c.Quantity));
				}
				else
				{
					onHand = QtyOH;
				}

				// With ShowFutureLoads set, an on-hand total of 150 and a QtyToLoad of 30 resolve
				// to 180; without it, the total stays 150.
				if (ShowFutureLoads)
					return onHand + QtyToLoad;
				else
					return onHand;
			}
		}

		
		public string UOM { get; set; }
		public string UOMExpansion { get; set; }
		public string EPACode { get; set; }

		public double QtyOnRoute { get; set; }
		public List<CompartmentInventory> Compartments { get; set; }
		public List<BolInventory> BOLs { get; set; }

		public double OverShort
		{
			get
			{
				// Example: a ResolvedQuantity of 150 and a QtyOnRoute of 160 give -10.
				return ResolvedQuantity - QtyOnRoute;
			}
		}

		public string BolString
		{
			get
			{
				var builder = new StringBuilder();
				

				if (BOLs.Any())
				{
					builder.Append($"{AppResources.InventoryReportItem_InBOLString}: ");
					// Each BOL becomes its number followed by its quantity in parentheses,
					// formatted to one decimal place under the current culture.
					var converted = BOLs.ConvertAll(c => $"{c.BOLNumber} ({c.Quantity:F1}/{c.Quantity:F1})").ToArray();
					builder.Append(String.Join(", ", converted));
				}

				return builder.ToString();
			}
		}

		public string CompartmentString
		{
			get
			{
				var builder = new StringBuilder();
			
	
				if (Compartments.Any())
				{
					builder.Append($"{AppResources.InventoryReportItem_InCompartments}: ");
					// Each compartment becomes its name followed by its quantity to one decimal,
					// e.g. "C1 (100.0)".
					var converted = Compartments.ConvertAll(c => $"{c.Compartment} ({c.Quantity:F1})").ToArray();
					builder.Append(String.Join(", ", converted));
				}

				return builder.ToString();
			}
		}

		public string TripSummaryDescription
		{
			get
			{
				string desc = $"{ItemID} ({UOM}) - {ItemDescription}";
				return desc.SafeSubstring(50);
			}
		}
	}
}
