/*
 * Keeps the in-progress state of a wet-hosing entry in public fields and folds it back into the
 * held AssetFillingRecord. GetFillingRecord changes and returns that same record, so AssetFill
 * must be set first. AssetReadings and IsNew are stored but not written into the record.
 */
using System.Collections.Generic;
using obbeRa.Models.DataModel;
using Prism.Mvvm;

namespace obbeRa.Models.ViewModels.DataPreservation
{
	public class WetHosingDataPreserver
	{
		public WetHosingDataPreserver()
		{
		}

		public AssetFillingRecord AssetFill;
		public List<AssetReading> AssetReadings;
		public bool IsNew;
		public bool IsManual;
		public double EndAmount;
		public double BeginAmount;
		public string Compartment;
		public string BOLNumber;

		public AssetFillingRecord GetFillingRecord()
		{
			// Quantity is the difference between the two amounts; for example, a begin amount of
			// 1200 and an end amount of 1450 give 250.
			AssetFill.Quantity = EndAmount - BeginAmount;
			AssetFill.IsManual = IsManual;
			AssetFill.Compartment = Compartment;
			AssetFill.BolNumber = BOLNumber;
			return AssetFill;
		}
	}
}
