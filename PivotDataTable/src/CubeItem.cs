/*
 * A node in a pivot axis tree. Each node holds a key under a parent node and has two child lists:
 * all children, and the ones currently shown. Its field's Position gives its depth, and it keeps
 * the screen rectangle it was last laid out in.
 */
using System.Windows.Forms;
using System.Drawing;

namespace PivotDataTable
{
	internal class CubeItem
	{
		private CubeField m_Field;
        private KeyItem m_Key;
		private CubeItemCollection m_SubNodes;		
		private CubeItemCollection m_VisibleSubNodes;
		private CubeItem m_ParentNode;
		private Rectangle m_ClientRect;
		private bool m_Expanded = true;

        /// <summary>
        /// Both collections take this node as owner, so nodes created through their Add(KeyItem)
        /// get this node as parent.
        /// </summary>
        public CubeItem(CubeItem parent, KeyItem key) {
            m_ParentNode = parent;
            m_Key = key;

            m_SubNodes = new CubeItemCollection(this);
            m_VisibleSubNodes = new CubeItemCollection(this);
        }

		public CubeField Field {
			get {
				return m_Field;
			}
			set {
				m_Field = value;
			}
		}

		/// <summary>
		/// Field must be set first; until then m_Field is null and reading Depth or Summary throws.
		/// </summary>
		public int Depth {
			get {
				return m_Field.Position;
			}
		}

		public PivotLayout Summary {
			get {
				return Field.Dimension;
			}
		}

		public KeyItem Key {
			get {
				return m_Key;
			}
		}

		public CubeItemCollection ChildItems {
			get {
				return m_SubNodes;
			}
		}

		public CubeItemCollection SubItems {
			get {
				return m_VisibleSubNodes;
			}
		}

		public CubeItem Parent {
			get {
				return m_ParentNode;
			}
		}

		public bool IsExpanded {
			get {
				return m_Expanded;
			}
			set {
				if (m_Expanded != value) {
					m_Expanded = value;
				}
			}
		}

		public Rectangle Bounds {
			get {
				return m_ClientRect;
			}
			set {
				m_ClientRect = value;
			}
		}

		/// <summary>
		/// Only the visible list is recursed and emptied, deepest lists first; ChildItems is left
		/// as it is.
		/// </summary>
		public void ClearRecursive() {
			for (int i = 0; i < m_VisibleSubNodes.Count; i++) {
				m_VisibleSubNodes[i].ClearRecursive();
			}
			m_VisibleSubNodes.Clear();
		}
	}
}
