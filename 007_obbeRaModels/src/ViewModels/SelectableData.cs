/*
 * Wraps any value with an IsSelected flag for binding, so that a list can track selection without
 * changing the wrapped type; both properties notify when they change.
 */
using Prism.Mvvm;

namespace obbeRa.Models.ViewModels
{
	public class SelectableData<T> : BindableBase
	{
		public SelectableData()
		{
		}

		private T _data;

		public T Data
		{
			get { return _data; }
			set { SetProperty(ref _data, value); }
		}

		private bool _isSelected;

		public bool IsSelected
		{
			get { return _isSelected; }
			set { SetProperty(ref _isSelected, value); }
		}
	}
}
