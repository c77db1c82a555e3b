using System.Collections;
using System.Windows.Forms;

namespace PivotDataTable
{
	/// <summary>
	///		OLAP cube pages
	/// </summary>
	internal class PivotLayoutCollection : CollectionBase
	{
		#region Construction and termination

		/// <summary>
		///		Constructs an empty object
		/// </summary>
		public PivotLayoutCollection(CubeView cube)
		{
			this.cube = cube;
		}
		#endregion

		#region Properties

		/// <summary>
		///		Cube associated with the layout
		/// </summary>
		public CubeView Cube
		{
			get
			{
				return cube;
			}
		}
		#endregion

		#region Operations

		/// <summary>
		///		Creates a new page object
		/// </summary>
		public PivotLayout AddLayout()
		{
			// Each page shares this collection's cube and is appended at the end, so its index
			// equals the previous Count.
			PivotLayout newPageSection = new PivotLayout(Cube);

			this.InnerList.Add(newPageSection);

			return newPageSection;
		}

		/// <summary>
		///		Accesses a subsection by index
		/// </summary>
		public PivotLayout this[int index]
		{
			get
			{
				return (PivotLayout)this.InnerList[index];
			}
		}

		/// <summary>
		///		Resets all the sections
		/// </summary>
		public void ResetLayouts()
		{
			// Every page loses its fields as well as its records, but the pages themselves stay in
			// the collection.
			for(int i = 0; i < this.Count; i++)
			{
				this[i].ResetAll();
			}
			
		}
		#endregion

		#region Fields

		/// <summary>
		///		Cube associated with the layout
		/// </summary>
		private CubeView cube = null;
		#endregion
	}
}
