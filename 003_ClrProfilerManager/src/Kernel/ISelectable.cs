namespace ClrProfilerManager.Kernel {

	/// <summary>
	/// ISelectable interface provides the standard template
	/// for objects, which must be selected in an appropriate selection component.
	///
	/// Provides the methods:
	///		void Select()
	///		void Unselect()
	///	for the programmatically selection and unselection processes and support.
	/// </summary>
	public interface ISelectable {
		/// <summary>
		/// Select and Unselect on a container are applied to each contained method.
		/// </summary>
		void Select();
		void Unselect();
	}
}
