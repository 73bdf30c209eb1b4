using System;
using System.Collections.Generic;
using Arction.Drawing;
using Arction.WinForms.Charting.Maps;
using Arction.WinForms.Charting.Axes;
using System.ComponentModel;

namespace Arction.WinForms.Charting.SeriesXY
{
	#region IntensitySeriesStencil

	/// <summary>
	/// IntensitySeries stencil. Use it to clip chart drawable regions that intersect with stencil areas.
	/// </summary>
	[Serializable]
	[TypeConverter( typeof( Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter ) )]
	[Description( "IntensitySeries stencil. Use to mask drawable regions in/out." )]
	public class IntensitySeriesStencil : ChartNode {

		#region Internal fields.
		/// <summary>
		/// The owner is not serialized; after deserialization it stays null until a parent change
		/// sets it again.
		/// </summary>
		[NonSerialized]
		internal IntensitySeriesBase m_owner;
		internal List<StencilArea> m_listAdditiveStencilData;
		internal List<StencilArea> m_listSubtractiveStencilData;
		#endregion

		#region Constructors.

		/// <summary>
		/// Constructor
		/// </summary>
		public IntensitySeriesStencil() {
			// Both lists start empty rather than null, so a new stencil has no areas of either
			// kind.
			Construct();
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="owner"></param>
		public IntensitySeriesStencil( IntensitySeriesBase owner )
			: base( owner ) {
			m_owner = owner;
			Construct();
		}
		#endregion

		#region Dispose.

		protected override void Dispose( bool disposing ) {

			// The area lists are freed only on explicit disposal; the owner is cleared on both
			// paths.
			if ( disposing ) {

				if ( this.m_listAdditiveStencilData != null ) {
					this.m_listAdditiveStencilData.xcxdm();
				}

				if ( this.m_listSubtractiveStencilData != null ) {
					this.m_listSubtractiveStencilData.xcxdm();
				}
			}

			// Set Null.
			this.m_owner = null;
			// Dispose base class.
			base.Dispose( disposing );
		}

		#endregion;

		#region Internal members.

		/// <summary>
		/// Reset.
		/// </summary>
		internal void Reset() {

			// Reset stencil areas.
			if ( this.m_listAdditiveStencilData != null ) {
				// The count is read once; the areas' reset must not add or remove list items.
				for ( int a = this.m_listAdditiveStencilData.Count, i = 0 ; i < a ; i++ ) {
					this.m_listAdditiveStencilData[i].qjkjv();
				}
			}
			if ( this.m_listSubtractiveStencilData != null ) {
				for ( int a = this.m_listSubtractiveStencilData.Count, i = 0 ; i < a ; i++ ) {
					this.m_listSubtractiveStencilData[i].qjkjv();
				}
			}
		}
		#endregion;

		#region Internal implementation.

		/// <summary>
		/// Recursive parent change method.
		/// </summary>
		/// <param name="parent">New parent node.</param>
		/// <returns>True if this node or any of its areas changed.</returns>
		internal override bool ylogk( IChartNodeInt parent ) {

			// The base call must run first: the owner lookup below reads the parent it assigns.
			bool changed = base.ylogk( parent );

			// The owner is re-read from the parent the base call just set, so it follows moves; it
			// becomes null when the new parent is not an IntensitySeriesBase.
			m_owner = qqfec as IntensitySeriesBase;

			// Iterate through additive areas
			if ( this.m_listAdditiveStencilData != null ) {
				for ( int a = this.m_listAdditiveStencilData.Count, i = 0 ; i < a ; i++ ) {
					// The |= keeps every area visited even after one reports a change, so all
					// areas get this stencil as parent.
					changed |= this.m_listAdditiveStencilData[i].ylogk( this );
				}
			}
			// Iterate through subtract areas
			if ( this.m_listSubtractiveStencilData != null ) {
				for ( int a = this.m_listSubtractiveStencilData.Count, i = 0 ; i < a ; i++ ) {
					changed |= this.m_listSubtractiveStencilData[i].ylogk( this );
				}
			}

			return changed;
		}
		#endregion;

		#region Public members.

		#region Methods.

		/// <summary>
		/// ToString() override.
		/// </summary>
		/// <returns>Returns string representation of object instance.</returns>
		public override string ToString() {

			return "";
		}
		#endregion;

		#region Public members.
		protected void Construct() {

			m_listAdditiveStencilData = new List<StencilArea>();
			m_listSubtractiveStencilData = new List<StencilArea>();
		}

		/// <summary>
		/// Get or set list of additive of areas.
		/// </summary>
		[Description( "Additive stencil areas. Used like positive mask." )]
		public List<StencilArea> AdditiveAreas {
			get {
				return m_listAdditiveStencilData;
			}
			set {

				// A null list is accepted; every loop in this class checks for null before
				// iterating, so a null list is treated as having no areas.
				m_listAdditiveStencilData = value;

				if ( m_listAdditiveStencilData != null ) {
					foreach ( StencilArea stencilArea in m_listAdditiveStencilData ) {
						// Each area in the new list gets this stencil as parent before the redraw
						// below, so the areas are attached when it runs.
						stencilArea.ylogk( this );
					}
				}

				// Force recalc.
				xvryd( this, this, 0, "" );
			}
		}

		/// <summary>
		/// Get or set list of subtract areas.
		/// </summary>
		[Description( "Subtractive stencil areas. Used like negative mask." )]
		public List<StencilArea> SubtractiveAreas {
			get {
				return m_listSubtractiveStencilData;
			}
			set {

				m_listSubtractiveStencilData = value;

				if ( m_listSubtractiveStencilData != null ) {
					foreach ( StencilArea stencilArea in m_listSubtractiveStencilData ) {
						stencilArea.ylogk( this );
					}
				}

				// Force recalc.
				xvryd( this, this, 0, "" );
			}
		}
		#endregion;
		#endregion;
	}
	#endregion
}
