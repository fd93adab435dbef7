/*
 * Plugs scheduler day-cell painting into the editors' calendar painters: the classic and Vista
 * painters return a DateNavigatorObjectPainter, and the Fluent painter returns a Fluent-specific
 * subclass of it.
 */
#region Using directives
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Calendar;
using DevExpress.XtraEditors.Drawing;
using DevExpress.Skins;
using DevExpress.LookAndFeel;

#endregion
namespace DevExpress.XtraScheduler.Drawing {
	public class ClassicNewDateNavigatorPainter : ClassicNewCalendarPainter {
		protected override CalendarObjectPainterBase GetCalendarPainter() {
			return new DateNavigatorObjectPainter();
		}
	}
	public class FluentDateNavigatorPainter : FluentCalendarPainter {
		protected override CalendarObjectPainterBase GetCalendarPainter() {
			return new FluentDateNavigatorObjectPainter();
		}
	}
	public class FluentDateNavigatorObjectPainter : DateNavigatorObjectPainter {
		/// <summary>
		/// The regular cell is drawn first and the hot-track overlay on top. The overlay appears
		/// only when the cell's view info is a DateNavigatorFluentCalendarCellViewInfo whose
		/// HotTrack is set.
		/// </summary>
		protected override void DrawDayCell(CalendarCellObjectInfoArgs e) {
			base.DrawDayCell(e);
			DateNavigatorFluentCalendarCellViewInfo vi = e.ViewInfo as DateNavigatorFluentCalendarCellViewInfo;
			if (vi != null && vi.HotTrack) {
				DrawCellHotTrack(e.Cache, vi);
			}
		}
	}
	public class VistaDateNavigatorPainter : VistaDateEditCalendarObjectPainter {
		protected override CalendarObjectPainterBase GetCalendarPainter() {
			return new DateNavigatorObjectPainter();
		}
	}
}
