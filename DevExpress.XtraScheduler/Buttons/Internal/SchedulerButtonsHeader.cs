/*
 * Connects scheduler headers to the editors' button-panel infrastructure. SchedulerButtonsHeader
 * creates a SchedulerBaseButtonsPanelWithState with itself as the panel owner. That panel builds a
 * SchedulerBaseButtonsPanelViewInfo, which wraps each button in a SchedulerBaseButtonInfo that
 * centers the glyph in the button content. The header answers owner queries with fixed values and
 * takes its painter and invalidation from the scheduler view info, skipping both when that view
 * info is absent or disposed. SchedulerButtonViewInfo is the hit-test result for a button and
 * routes a click first to the control's event, then to the button's command.
 */
using DevExpress.XtraEditors.ButtonPanel;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.ButtonsPanelControl;
using DevExpress.XtraScheduler.Drawing;
using DevExpress.Utils;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraScheduler.Buttons.Internal {
	#region SchedulerBaseButtonsPanelWithState
	class SchedulerBaseButtonsPanelWithState : BaseButtonsPanelWithState {
		public SchedulerBaseButtonsPanelWithState(IButtonsPanelOwner owner)
			: base(owner) {
		}
		/// <summary>
		/// Overriding this factory is how the scheduler view info, and through it the per-button
		/// info, enter the panel.
		/// </summary>
		protected override IButtonsPanelViewInfo CreateViewInfo() {
			return new SchedulerBaseButtonsPanelViewInfo(this);
		}
	}
	#endregion
	#region SchedulerBaseButtonsPanelViewInfo
	class SchedulerBaseButtonsPanelViewInfo : BaseButtonsPanelViewInfo {
		public SchedulerBaseButtonsPanelViewInfo(IButtonsPanel panel) : base(panel) { }
		#region ovveride
		protected override BaseButtonInfo CreateButtonInfo(IBaseButton button) {
			return new SchedulerBaseButtonInfo(button);
		}
		#endregion
	}
	#endregion
	#region SchedulerBaseButtonInfo
	class SchedulerBaseButtonInfo : BaseButtonInfo {
		public SchedulerBaseButtonInfo(IBaseButton button, bool verticalRotated = false)
			: base(button, verticalRotated) {
		}
		#region ovveride
		public override Rectangle Bounds {
			get {
				return base.Bounds;
			}
			set {
				base.Bounds = value;
			}
		}
		/// <summary>
		/// The content rectangle is narrowed to an imageSize rectangle centered in it, and its
		/// top-left becomes the offset; e.g. a 16x16 image in 24x20 content at (0,0) gives offset
		/// (4,2).
		/// </summary>
		protected override void CalcImageAndTextBounds(Point offset, Size textSize, Size imageSize, int interval, Rectangle content) {
			content = PlacementHelper.Arrange(imageSize, content, System.Drawing.ContentAlignment.MiddleCenter);
			offset = content.Location;
			base.CalcImageAndTextBounds(offset, textSize, imageSize, interval, content);
		}
		#endregion
	}
	#endregion
	#region SchedulerButtonViewInfo
	/// <summary>
	/// Hit-test info for a scheduler button, holding the BaseButton it was created for.
	/// </summary>
	class SchedulerButtonViewInfo : SelectableIntervalViewInfo {
		BaseButton button;
		public SchedulerButtonViewInfo(BaseButton button) {
			this.button = button;
		}
		protected internal BaseButton Button {
			get { return button; }
		}
		public override SchedulerHitTest HitTestType {
			get { return SchedulerHitTest.SchedulerButton; }
		}
		public void ProcessClick(SchedulerControl schedulerControl) {
			// A true result from RaiseSchedulerButtonClick means the click was handled, and the
			// default command is skipped.
			if (schedulerControl.RaiseSchedulerButtonClick(this))
				return;
			// Only DefaultSchedulerButton instances run a built-in command; any other button type
			// does nothing more here.
			DefaultSchedulerButton button = this.Button as DefaultSchedulerButton;
			if (button != null) {
				button.ExecuteCommand(schedulerControl.InnerControl);
			}
		}
	}
	#endregion
	#region SchedulerButtonsHeader
	public abstract class SchedulerButtonsHeader : SchedulerHeader, IButtonsPanelOwner {
		public SchedulerButtonsHeader(BaseHeaderAppearance appearance, SchedulerViewBase view)
			: base(appearance) {
			this.View = view;
			// CreateButtonsPanel is virtual and called from this constructor, so an override runs
			// before the derived constructor body has set any of its own fields.
			this.ButtonsPanel = CreateButtonsPanel();
		}
		public IButtonsPanel ButtonsPanel { get; private set; }
		protected internal SchedulerViewBase View { get; private set; }
		protected SchedulerViewInfoBase ViewInfo { get { return View.ViewInfo; } }

		#region IButtonsPanelOwner
		/// <summary>
		/// Fixed owner answers: no background images, image list or owner appearance; always
		/// enabled; HTML drawing and glyph skinning on; never selected.
		/// </summary>
		object IButtonsPanelOwner.ButtonBackgroundImages { get { return null; } }
		ButtonsPanelControlAppearance IButtonsPanelOwner.AppearanceButton { get { return null; } }
		bool IButtonsPanelOwner.Enabled { get { return true; } }
		bool IButtonsPanelOwner.AllowHtmlDraw { get { return true; } }
		bool IButtonsPanelOwner.AllowGlyphSkinning { get { return true; } }
		object IButtonsPanelOwner.Images { get { return null; } }
		bool IButtonsPanelOwner.IsSelected { get { return false; } }
		#endregion
		protected internal virtual BaseButtonsPanel CreateButtonsPanel() {
			return new SchedulerBaseButtonsPanelWithState(this);
		}
		
		#region IUIEleemnt
		protected internal virtual BaseButtonsPanelPainter GetPanelPainter() {
			// A missing or disposed view info yields null, so no painter is taken from a view that
			// is gone.
			if (ViewInfo ?.IsDisposed ?? true) return null;
			return ViewInfo.Painter.HeaderTabButtonsPanelPainter;
		}
		#endregion
		#region IButtonsPanelOwner
		ObjectPainter IButtonsPanelOwner.GetPainter() {
			return GetPanelPainter();
		}
		void IButtonsPanelOwner.Invalidate() {
			// Only the panel's bounds are invalidated on the view, and nothing happens until the
			// panel has a view info.
			if (ViewInfo ?.IsDisposed ?? true) return;
			if (ButtonsPanel != null && ButtonsPanel.ViewInfo != null)
				ViewInfo.View.Invalidate(ButtonsPanel.ViewInfo.Bounds);
		}
		#endregion
	}
	#endregion
}
