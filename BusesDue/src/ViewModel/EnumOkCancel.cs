/*
 * Two-value result, Ok or Cancel, for view model choices.
 */
namespace BusesDue.ViewModel {
	public enum EnumOkCancel {
		Ok,
		Cancel
	}
}
