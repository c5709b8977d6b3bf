using obbeRa.Models.ViewModels.DataPreservation;
using System;
using System.Collections.Generic;

namespace obbeRa.Services.Interfaces
{
	/// <summary>
	/// An interface to allow the preservation of current delivery data as the
	/// app is backgrounded. Used to provide restoration of unsaved data as the
	/// app is reactivated, such as in the case where the app is terminated due
	/// to resource constraints.
	/// </summary>
	public interface IDeliveryDataPreserver
	{
		/// <summary>
		/// Identify the register the preserved readings belong to.
		/// </summary>
		string RegisterName { get; set; }
		byte RegisterNumber { get; set; }

		/// <summary>
		/// Null when no order item is being preserved.
		/// </summary>
		Guid? OrderItemRefID { get; set; }
		string OperationToken { get; set; }
		IList<WetHosingDataPreserver> WetHosingData { get; }
		IList<StickReadingDataPreserver> StickReadingData { get; }

		void UpdateWetHosingData(IEnumerable<WetHosingDataPreserver> wetHosingData);
		void UpdateStickReadings(IEnumerable<StickReadingDataPreserver> stickReadings);

		void Store();
		/// <summary>
		/// The bool reports whether saved data was found and restored, so callers know whether to
		/// rebuild the screen state.
		/// </summary>
		bool Retrieve();
		/// <summary>
		/// Call after a delivery is saved so stale data is not restored on the next launch.
		/// </summary>
		void Clear();
	}
}
