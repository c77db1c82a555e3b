using System.Collections;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace PivotDataTable
{
	/// <summary>
	///		OLAP cube pages
	/// </summary>
	internal class PivotLayout
	{
		#region Construction and termination

		/// <summary>
		///		Constructs a new empty object
		/// </summary>
		public PivotLayout(CubeView cube)
		{
			this.cube = cube;

			this.InitializeLayout();
		}
		#endregion

		#region Operations

		/// <summary>
		///		Creates the root field, the root record and the field collection
		/// </summary>
		private void InitializeLayout()
		{
			// The root field and root record live as long as the page. The resets clear them but
			// never replace them.
			rootField = new CubeField(this, null);
			rootNode = new CubeItem(null, null);
			rootNode.Field = rootField;
			rootField.Members.AddItem(rootNode);

			fields = new CubeFieldCollection(this);
			visibleNodes.Add(rootNode);
		}

		/// <summary>
		///		Resets the cube page state
		/// </summary>
		public void ResetLayout()
		{
			// Positions are renumbered from 1 because level 0 belongs to the root field (see
			// GetFieldAt).
			for (int i = 0; i < this.Fields.Count; i++)
			{
				this.Fields[i].Members.Clear();
				this.Fields[i].Position = i + 1;
			}
			// Unlike ClearNodes, this also clears the descendants of the root's children.
			this.rootNode.ClearRecursive();
			this.visibleNodes.Clear();
			this.visibleNodes.Add(this.rootNode);
		}

		/// <summary>
		///		Resets the cube page state, clearing only the direct lists of the root record
		/// </summary>
		public void ClearNodes()
		{
			for (int i = 0; i < this.Fields.Count; i++)
			{
				this.Fields[i].Members.Clear();
				this.Fields[i].Position = i + 1;
			}
			this.rootNode.ChildItems.Clear();
			this.rootNode.SubItems.Clear();
			this.visibleNodes.Clear();
			this.visibleNodes.Add(this.rootNode);
		}

		/// <summary>
		///		Resets the cube page state
		/// </summary>
		public void ResetAll()
		{
			// The fields are cleared first, so the loop in ClearNodes has nothing to renumber.
			// Only the root record's lists and the visible list are reset.
			fields.Clear();

			ClearNodes();
		}

		/// <summary>
		///		Gets a cube field located at a specific level
		/// </summary>
		public CubeField GetFieldAt(int nLevel)
		{
			// Level 0 is the root field. Level n maps to Fields[n - 1].
			if (nLevel == 0)
			{
				return rootField;
			}
			else
				return this.Fields[nLevel - 1];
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
		
		/// <summary>
		///		Top level measures symbolic field
		/// </summary>
		public CubeField RootField
		{
			get
			{
				return rootField;
			}
		}

		/// <summary>
		///		Root record of page
		/// </summary>
		public CubeItem RootNode
		{
			get
			{
				return rootNode;
			}
		}
		
		/// <summary>
		///		Hierarchy of fields on the pages header
		/// </summary>
		public CubeFieldCollection Fields
		{
			get
			{
				return fields;
			}
		}

		/// <summary>
		///		Plain list of records
		/// </summary>
		public ArrayList VisibleNodes
		{
			get
			{
				return visibleNodes;
			}
		}
		#endregion

		#region Rendering helper methods

		/// <summary>
		///		Calculate coordinates of each record for rendering
		/// </summary>
		public void RebuildLayout()
		{
			// Each top-level record starts at level 0, below the rows used by the previous one.
			int nLevel = 0;
			int nRow = 0;

			this.visibleNodes.Clear();

			for (int i = 0; i < this.rootNode.SubItems.Count; i++)
			{
				CubeItem oRec = this.rootNode.SubItems[i];
				nRow += CalculateRecordRectangle(oRec, nLevel, nRow, this.visibleNodes);
			}

			// The root record is always the last entry, after every record placed above.
			this.visibleNodes.Add(this.rootNode);

			this.Cube.Invalidate();
		}

		/// <summary>
		/// Places a record and its visible descendants in level/row units and returns the number of
		/// rows it takes. A collapsed record is one row high and spans the remaining levels,
		/// Fields.Count - nX. An expanded record with children is one level wide and one row taller
		/// than its children together. For example, two collapsed children give a height of 3.
		/// Children are added to oRecords before their parent.
		/// </summary>
		private int CalculateRecordRectangle(CubeItem oRec, int nX, int nY, ArrayList oRecords)
		{
			if (!oRec.IsExpanded)
			{
				int x = nX;
				int y = nY;
				int cx = (this.Fields.Count - nX);
				int cy = 1;

				oRec.Bounds = new Rectangle(x, y, cx, cy);
				oRecords.Add(oRec);
				return 1;
			}

			int nRecordX = nX;
			int nRecordY = nY;
			int nRecordCX = 1;
			int nRecordCY = 0;

			if (oRec.SubItems.Count > 0)
			{
				nX++;
				for (int i = 0; i < oRec.SubItems.Count; i++)
				{
					CubeItem oChild = oRec.SubItems[i];
					int nSize = this.CalculateRecordRectangle(oChild, nX, nY, oRecords);
					nRecordCY += nSize;
					nY += nSize;
				}
				nY++;
				nRecordCY++;

				oRecords.Add(oRec);
			}
			else
			{
				nRecordCY = 1;
				oRecords.Add(oRec);
			}

			oRec.Bounds = new Rectangle(nRecordX, nRecordY, nRecordCX, nRecordCY);

			return nRecordCY;
		}
		#endregion

		#region Fields

		/// <summary>
		///		Cube associated with the layout
		/// </summary>
		private CubeView cube = null;
		
		/// <summary>
		///		Top level measures symbolic field
		/// </summary>
		private CubeField rootField = null;

		/// <summary>
		///		Root record of page
		/// </summary>
		private CubeItem rootNode = null;
		
		/// <summary>
		///		Hierarchy of fields on the pages header
		/// </summary>
		private CubeFieldCollection fields = null;

		/// <summary>
		///		Plain list of records
		/// </summary>
		private ArrayList visibleNodes = new ArrayList();
		#endregion
	}
}
