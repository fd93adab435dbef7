/*
 * Extends the scheduler's resource commands for the Windows Forms control, mostly so that a
 * TimelineView in per-pixel resource scrolling is driven by its TimelineResourceScrollManager's
 * pixel offset rather than by resource index. Each per-pixel path resolves the owning
 * SchedulerControl and the active TimelineView and fetches the manager. Inside BeginUpdate and
 * EndUpdate it then changes the offset or index, refreshes the resource scrollbar value and calls
 * ApplyChanges. Any other view falls back to the base command. Two commands are created by id
 * through the command factory service from static Execute helpers, which first fill a UI state
 * object with a category, bounds or a resource.
 */
using System;
using DevExpress.XtraScheduler.Native;
using DevExpress.Utils.Editors;
using DevExpress.Utils.Menu;
using System.Drawing;
using DevExpress.Utils;
namespace DevExpress.XtraScheduler.Commands {
	#region TimelineViewSetSelectionWinCommand
	/// <summary>
	/// Selection command for the timeline view that keeps the current dates whenever the selection
	/// start is already on screen.
	/// </summary>
	public class TimelineViewSetSelectionWinCommand : SetSelectionCommand {
		public TimelineViewSetSelectionWinCommand(ISchedulerCommandTarget target, TimeInterval interval, Resource resource) : base(target, interval, resource) {
		}
		protected internal override bool ShouldChangeDate(TimeInterval interval) {
			// Both tests below read the intervals the active view currently shows.
			InnerSchedulerViewBase view = InnerControl.ActiveView;
			TimeIntervalCollection visibleIntervals = view.InnerVisibleIntervals;
			// Only the start of the requested interval is tested, wrapped as a zero-length
			// interval, so a selection that begins in view but runs past its end still leaves the
			// dates alone.
			if (visibleIntervals.Contains(new TimeInterval(interval.Start, TimeSpan.Zero)))
				return false;
			// Dates inside the visible span are not changed, even when they fall in a gap between
			// the visible intervals.
			if (visibleIntervals.Count != 0 && visibleIntervals[0].Start < interval.Start && visibleIntervals[visibleIntervals.Count - 1].End > interval.Start)
				return false;
			// A start before or after the whole visible span falls through to the base rule.
			return base.ShouldChangeDate(interval);
		}
	}
	#endregion
	#region CollapseResourceWinCommand
	public class CollapseResourceWinCommand : CollapseResourceCommand {
		public CollapseResourceWinCommand(ISchedulerCommandTarget target) : base(target) {
		}
		/// <summary>
		/// After the base collapse, the pixel scrollbar is resynchronised because the set of rows
		/// has changed.
		/// </summary>
		public override void ForceExecute(Utils.Commands.ICommandUIState state) {
			base.ForceExecute(state);
			// The owner is read with as-casts, so when the control has no SchedulerControl owner
			// the command ends here after the base collapse.
			SchedulerControl control = Control?.Owner as SchedulerControl;
			TimelineView view = control?.ActiveView as TimelineView;
			// A view in paged resource scrolling needs nothing beyond the base collapse.
			if (view == null || !view.IsPerPixelScroll())
				return;
			Drawing.Internal.TimelineResourceScrollManager manager = view.ViewInfo?.ResourcePerPixelScrollManager;
			if (manager == null)
				return;
			// BeginUpdate and EndUpdate bracket both calls, so the scrollbar update and the
			// applied changes are processed together.
			control.BeginUpdate();
			try {
				control.UpdateResourceScrollBarValue();
				// ChangeType comes from the base command and is applied after the scrollbar value
				// is refreshed.
				control.ApplyChanges(ChangeType);
			}
			finally {
				control.EndUpdate();
			}
		}
	}
	#endregion
	#region ExpandResourceWinCommand
	public class ExpandResourceWinCommand : ExpandResourceCommand {
		public ExpandResourceWinCommand(ISchedulerCommandTarget target) : base(target) {
		}
		/// <summary>
		/// This does the same scrollbar resync as CollapseResourceWinCommand, but after an expand.
		/// </summary>
		public override void ForceExecute(Utils.Commands.ICommandUIState state) {
			base.ForceExecute(state);
			SchedulerControl control = Control?.Owner as SchedulerControl;
			TimelineView view = control?.ActiveView as TimelineView;
			// As in the collapse command, only a per-pixel timeline view that has a scroll manager
			// gets past these checks.
			if (view == null || !view.IsPerPixelScroll())
				return;
			Drawing.Internal.TimelineResourceScrollManager manager = view.ViewInfo?.ResourcePerPixelScrollManager;
			if (manager == null)
				return;
			control.BeginUpdate();
			try {
				control.UpdateResourceScrollBarValue();
				control.ApplyChanges(ChangeType);
			}
			finally {
				control.EndUpdate();
			}
		}
	}
	#endregion
	#region ShowCategoryResourceSelectorCommand
	public class ShowCategoryResourceSelectorCommand : SchedulerCommand {
		/// <summary>
		/// Creates the command through the factory service and does nothing if that service or the
		/// command is missing. Bounds and category are set only when the state is a
		/// ResourceCategoryCommandUIState.
		/// </summary>
		internal static void Execute(InnerSchedulerControl control, Rectangle bounds, object resourceCategoryId) {
			Services.ISchedulerCommandFactoryService commandFactory = control.GetService<Services.ISchedulerCommandFactoryService>();
			// The command is looked up by id, so whichever command the factory service returns for
			// ShowCategoryResourceSelector is the one that runs. A missing service leaves command
			// null, and the null-conditional calls below then skip every later step.
			SchedulerCommand command = commandFactory?.CreateCommand(SchedulerCommandId.ShowCategoryResourceSelector);
			Utils.Commands.ICommandUIState state = command?.CreateDefaultCommandUIState();
			ResourceCategoryCommandUIState categoryState = state as ResourceCategoryCommandUIState;
			if (categoryState != null) {
				categoryState.ResourceCategoryId = resourceCategoryId;
				categoryState.Bounds = bounds;
			}
			// The command's own ForceExecute receives the state whether or not its type matched
			// the category state.
			command?.ForceExecute(state);
		}
		public ShowCategoryResourceSelectorCommand(ISchedulerCommandTarget target) : base(target) {
		}
		public override SchedulerMenuItemId MenuId { get { return SchedulerMenuItemId.Custom; } }
		public override Localization.SchedulerStringId MenuCaptionStringId { get { return Localization.SchedulerStringId.Menu_Resources; } }
		public override Localization.SchedulerStringId DescriptionStringId { get { return Localization.SchedulerStringId.Menu_Resources; } }
		public override Utils.Commands.ICommandUIState CreateDefaultCommandUIState() {
			// Returning this type is what lets Execute above store the bounds and the category id;
			// a state of another type would carry neither.
			return new ResourceCategoryCommandUIState();
		}
		/// <summary>
		/// The popup is sized to at least the given bounds and is parented to the owning
		/// SchedulerControl.
		/// </summary>
		public override void ForceExecute(Utils.Commands.ICommandUIState state) {
			if (state == null)
				return;
			UI.CategoryResourceSelectorPopupContainerEdit container = new UI.CategoryResourceSelectorPopupContainerEdit();
			SchedulerControl control = (SchedulerControl)Control?.Owner;
			ResourceCategoryCommandUIState resourceCategoryState = state as ResourceCategoryCommandUIState;
			// The bounds set below are taken in the client coordinates of this parent.
			container.Parent = control;
			container.MinimumSize = resourceCategoryState.Bounds.Size;
			container.Bounds = resourceCategoryState.Bounds;
			container.SetParameters(control, resourceCategoryState.ResourceCategoryId);
			container.ShowPopup();
		}
		/// <summary>
		/// Left empty, so this command adds no enable or visibility rule of its own.
		/// </summary>
		protected override void UpdateUIStateCore(Utils.Commands.ICommandUIState state) {
		}
	}
	#endregion
	#region CloseResourceTabCommand
	public class CloseResourceTabCommand : SchedulerCommand {
		/// <summary>
		/// Creates the command through the factory service; missing pieces make this a no-op.
		/// </summary>
		internal static void Execute(InnerSchedulerControl control, object resourceCategoryId, Resource resource) {
			Services.ISchedulerCommandFactoryService commandFactory = control.GetService<Services.ISchedulerCommandFactoryService>();
			SchedulerCommand command = commandFactory?.CreateCommand(SchedulerCommandId.CloseResourceTab);
			Utils.Commands.ICommandUIState state = command?.CreateDefaultCommandUIState();
			TabCommandUIState tabState = state as TabCommandUIState;
			if (tabState != null) {
				tabState.ResourceCategoryId = resourceCategoryId;
				// The resource is the tab being closed. ForceExecute passes it to RemoveResource
				// together with the category id.
				tabState.Resource = resource;
			}
			command?.ForceExecute(state);
		}
		public CloseResourceTabCommand(ISchedulerCommandTarget target) : base(target) {
		}
		public override SchedulerMenuItemId MenuId { get { return SchedulerMenuItemId.Custom; } }
		public override Localization.SchedulerStringId MenuCaptionStringId { get { return Localization.SchedulerStringId.Menu_Resources; } }
		public override Localization.SchedulerStringId DescriptionStringId { get { return Localization.SchedulerStringId.Menu_Resources; } }
		public override void ForceExecute(Utils.Commands.ICommandUIState state) {
			if (state == null)
				return;
			SchedulerControl control = (SchedulerControl)Control?.Owner;
			TabCommandUIState tabState = state as TabCommandUIState;
			if (control == null || state == null)
				return;
			// Removal and reselection happen inside one update bracket, so the control handles
			// them as one change.
			control.BeginUpdate();
			try {
				// RemoveResource returns the resource to select next. When it returns null, the
				// current selection is kept.
				Resource newSelectedResource = control.ResourceCategoryController.RemoveResource(tabState.ResourceCategoryId, tabState.Resource);
				if (newSelectedResource != null) {
					control.Selection.Resource = newSelectedResource;
				}
			}
			finally {
				control.EndUpdate();
			}
		}
		public override Utils.Commands.ICommandUIState CreateDefaultCommandUIState() {
			// As with the category selector, Execute relies on this type to carry the category id
			// and the resource.
			return new TabCommandUIState();
		}
		protected override void UpdateUIStateCore(Utils.Commands.ICommandUIState state) {
		}
	}
	#endregion
	#region ResourceCategoryCommandUIState
	/// <summary>
	/// State passed to ShowCategoryResourceSelectorCommand, holding the category id and the popup
	/// bounds. The ICommandUIState flags are implemented explicitly, so they can be reached only
	/// through the interface.
	/// </summary>
	public class ResourceCategoryCommandUIState : Utils.Commands.ICommandUIState {
		public object ResourceCategoryId { get; set; }
		bool Utils.Commands.ICommandUIState.Enabled { get; set; }
		bool Utils.Commands.ICommandUIState.Visible { get; set; }
		bool Utils.Commands.ICommandUIState.Checked { get; set; }
		object Utils.Commands.ICommandUIState.EditValue { get; set; }
		internal Rectangle Bounds { get; set; }
	}
	#endregion
	#region SwitchActiveTabCommandUIState
	/// <summary>
	/// Adds no members and differs from TabCommandUIState only by its type.
	/// </summary>
	public class SwitchActiveTabCommandUIState : TabCommandUIState {
	}
	#endregion
	#region TabCommandUIState
	/// <summary>
	/// State that carries the category id and the resource to the tab commands, with the same
	/// explicitly implemented interface flags.
	/// </summary>
	public class TabCommandUIState : Utils.Commands.ICommandUIState {
		public object ResourceCategoryId { get; set; }
		public Resource Resource { get; set; }
		bool Utils.Commands.ICommandUIState.Enabled { get; set; }
		bool Utils.Commands.ICommandUIState.Visible { get; set; }
		bool Utils.Commands.ICommandUIState.Checked { get; set; }
		object Utils.Commands.ICommandUIState.EditValue { get; set; }
	}
	#endregion
	#region DecrementResourcePerPageCountWinCommand
	public class DecrementResourcePerPageCountWinCommand : DecrementResourcePerPageCountCommand {
		public DecrementResourcePerPageCountWinCommand(ISchedulerCommandTarget target) : base(target) { }
		public override void UpdateUIState(Utils.Commands.ICommandUIState state) {
			// The base state is computed first, and the per-pixel rule below then overrides only
			// Visible.
			base.UpdateUIState(state);
			SchedulerControl control = Control?.Owner as SchedulerControl;
			SchedulerViewBase view = control?.ActiveView;
			if (view != null) {
				// Changing the count of resources per page has no meaning in per-pixel scrolling,
				// so the command is hidden there.
				state.Visible = !view.IsPerPixelScroll();
			}
		}
	}
	#endregion
	#region IncrementResourcePerPageCountWinCommand
	public class IncrementResourcePerPageCountWinCommand : IncrementResourcePerPageCountCommand {
		public IncrementResourcePerPageCountWinCommand(ISchedulerCommandTarget target) : base(target) { }
		protected override void UpdateUIStateCore(Utils.Commands.ICommandUIState state) {
			// Same rule as the decrement command, but hooked into UpdateUIStateCore instead of
			// UpdateUIState.
			base.UpdateUIStateCore(state);
			SchedulerControl control = Control?.Owner as SchedulerControl;
			SchedulerViewBase view = control?.ActiveView;
			if (view != null) {
				// Without an active view, the visibility set by the base is left as it is.
				state.Visible = !view.IsPerPixelScroll();
			}
		}
	}
	#endregion
	#region NavigateFirstResourceWinCommand
	public class NavigateFirstResourceWinCommand : NavigateFirstResourceCommand {
		public NavigateFirstResourceWinCommand(ISchedulerCommandTarget target) : base(target) { }
		/// <summary>
		/// In per-pixel mode this jumps to offset 0 directly. Otherwise it falls back to paging by
		/// index.
		/// </summary>
		protected internal override void ExecuteCore() {
			SchedulerControl control = Control?.Owner as SchedulerControl;
			TimelineView view = control?.ActiveView as TimelineView;
			if (view == null || !view.IsPerPixelScroll()) {
				base.ExecuteCore();
				return;
			}
			Drawing.Internal.TimelineResourceScrollManager manager = view.ViewInfo?.ResourcePerPixelScrollManager;
			if (manager == null)
				return;
			control.BeginUpdate();
			try {
				// Both the index and the pixel offset are reset, so the index-based and
				// pixel-based positions agree at the top.
				view.FirstVisibleResourceIndex = 0;
				manager.ResourceScrollOffset = 0;
				control.UpdateResourceScrollBarValue();
				// Both navigator and resource scrolling changes are reported, as in the other
				// per-pixel navigation commands.
				control.ApplyChanges(SchedulerControlChangeType.NavigatorResourceScrolling | SchedulerControlChangeType.ResourceScrolling);
			}
			finally {
				control.EndUpdate();
			}
		}
		protected internal override bool CanScrollBackward() {
			SchedulerControl control = Control?.Owner as SchedulerControl;
			TimelineView view = control?.ActiveView as TimelineView;
			if (view == null || !view.IsPerPixelScroll())
				return base.CanScrollBackward();
			// A missing view info or manager reads as offset 0, which disables the command.
			return (view.ViewInfo?.ResourcePerPixelScrollManager?.ResourceScrollOffset ?? 0) > 0;
		}
	}
	#endregion
	#region NavigateLastResourceWinCommand
	public class NavigateLastResourceWinCommand : NavigateLastResourceCommand {
		public NavigateLastResourceWinCommand(ISchedulerCommandTarget target) : base(target) { }
		/// <summary>
		/// The per-pixel path jumps to the maximum pixel offset, while other views use the base
		/// paging.
		/// </summary>
		protected internal override void ExecuteCore() {
			SchedulerControl control = Control?.Owner as SchedulerControl;
			TimelineView view = control?.ActiveView as TimelineView;
			if (view == null || !view.IsPerPixelScroll()) {
				base.ExecuteCore();
				return;
			}
			Drawing.Internal.TimelineResourceScrollManager manager = view.ViewInfo?.ResourcePerPixelScrollManager;
			if (manager == null)
				return;
			control.BeginUpdate();
			try {
				// The offset is written again after FirstVisibleResourceIndex is set, because
				// setting that index can reset the offset from the index. The final position is
				// then the exact pixel bottom, not a row boundary.
				int newScrollOffset = manager.CalcExactlyMaxResourceScrollOffset();
				manager.ResourceScrollOffset = newScrollOffset;
				// The fractional index is truncated, so 7.6 gives row 7, the row shown partly at
				// the top.
				view.FirstVisibleResourceIndex = (int)manager.CalcExactlyFirstVisibleIndex();
				manager.ResourceScrollOffset = newScrollOffset;
				control.UpdateResourceScrollBarValue();
				control.ApplyChanges(SchedulerControlChangeType.NavigatorResourceScrolling | SchedulerControlChangeType.ResourceScrolling);
			}
			finally {
				control.EndUpdate();
			}
		}
		/// <summary>
		/// This uses the same upper limit that ExecuteCore scrolls to, so the command is disabled
		/// once it has reached that limit.
		/// </summary>
		protected internal override bool CanScrollForward() {
			SchedulerControl control = Control?.Owner as SchedulerControl;
			TimelineView view = control?.ActiveView as TimelineView;
			if (view == null || !view.IsPerPixelScroll())
				return base.CanScrollForward();
			Drawing.Internal.TimelineResourceScrollManager manager = view.ViewInfo?.ResourcePerPixelScrollManager;
			// Without a manager the command is disabled rather than falling back to the base rule.
			if (manager == null)
				return false;
			int currentScrollOffset = manager.ResourceScrollOffset;
			int maxScrollOffset = manager.CalcExactlyMaxResourceScrollOffset();
			// When every row fits, the maximum is negative. Take rows 50 pixels tall with a
			// 2-pixel separator: three rows give 3 × 52 - 2 = 154, and a 200-pixel viewport gives
			// 154 - 200 = -46. Offset 0 is then not below the maximum, so the command is disabled.
			return currentScrollOffset < maxScrollOffset;
		}
	}
	#endregion
	#region NavigateNextResourceWinCommand
	public class NavigateNextResourceWinCommand : NavigateNextResourceCommand {
		public NavigateNextResourceWinCommand(ISchedulerCommandTarget target) : base(target) { }
		protected internal override void ExecuteCore() {
			SchedulerControl control = Control?.Owner as SchedulerControl;
			TimelineView view = control?.ActiveView as TimelineView;
			if (view == null || !view.IsPerPixelScroll()) {
				base.ExecuteCore();
				return;
			}
			Drawing.Internal.TimelineResourceScrollManager manager = view.ViewInfo?.ResourcePerPixelScrollManager;
			if (manager == null)
				return;
			control.BeginUpdate();
			try {
				// The exact index is the offset divided by the container height, with the offset
				// first clamped so the index never passes the last page.
				double exactlyFirstVisibleIndex = manager.CalcExactlyFirstVisibleIndex();
				// Floor + 1 steps to the next row boundary: from 2.4 it goes to 3, and from 2.0 it
				// also goes to 3.
				FirstResourceIndex = (int)Math.Floor(exactlyFirstVisibleIndex) + 1; 
				// Only FirstResourceIndex has been assigned. Unlike the first and last commands,
				// this path writes neither the pixel offset nor the scrollbar value itself.
				control.ApplyChanges(SchedulerControlChangeType.NavigatorResourceScrolling | SchedulerControlChangeType.ResourceScrolling);
			}
			finally {
				control.EndUpdate();
			}
		}
		protected internal override bool CanScrollForward() {
			SchedulerControl control = Control?.Owner as SchedulerControl;
			TimelineView view = control?.ActiveView as TimelineView;
			if (view == null || !view.IsPerPixelScroll())
				return base.CanScrollForward();
			
			Drawing.Internal.TimelineResourceScrollManager manager = view.ViewInfo?.ResourcePerPixelScrollManager;
			if (manager == null)
				return false;
			int currentScrollOffset = manager.ResourceScrollOffset;
			int maxScrollOffset = manager.CalcExactlyMaxResourceScrollOffset();
			// This is the same limit the last-resource command uses, so next and last are enabled
			// and disabled together.
			return currentScrollOffset < maxScrollOffset;
		}
	}
	#endregion
	#region NavigatePrevResourceWinCommand
	public class NavigatePrevResourceWinCommand : NavigatePrevResourceCommand {
		public NavigatePrevResourceWinCommand(ISchedulerCommandTarget target) : base(target) { }
		protected internal override void ExecuteCore() {
			SchedulerControl control = Control?.Owner as SchedulerControl;
			TimelineView view = control?.ActiveView as TimelineView;
			if (view == null || !view.IsPerPixelScroll()) {
				base.ExecuteCore();
				return;
			}
			Drawing.Internal.TimelineResourceScrollManager manager = view.ViewInfo?.ResourcePerPixelScrollManager;
			if (manager == null)
				return;
			control.BeginUpdate();
			try {
				double exactlyFirstVisibleIndex = manager.CalcExactlyFirstVisibleIndex();
				// Ceiling - 1 steps back to the previous row boundary: from 2.4 it goes to 2, and
				// from 2.0 it goes to 1.
				int newFirstResourceIndex = (int)Math.Ceiling(exactlyFirstVisibleIndex) - 1;
				// If the index is unchanged, setting it fires no change. In that case the manager
				// is snapped to the row boundary directly, so a partly scrolled row still aligns.
				if (FirstResourceIndex == newFirstResourceIndex) {
					manager.SetFirstVisibleResourceIndex(newFirstResourceIndex);
					control.UpdateResourceScrollBarValue();
				}
				// The property is assigned even when its value is unchanged, so ApplyChanges below
				// always runs with the snapped or moved position.
				FirstResourceIndex = newFirstResourceIndex; 
				control.ApplyChanges(SchedulerControlChangeType.NavigatorResourceScrolling | SchedulerControlChangeType.ResourceScrolling);
			}
			finally {
				control.EndUpdate();
			}
		}
		protected internal override bool CanScrollBackward() {
			SchedulerControl control = Control?.Owner as SchedulerControl;
			TimelineView view = control?.ActiveView as TimelineView;
			if (view == null || !view.IsPerPixelScroll())
				return base.CanScrollBackward();
			// As in the first-resource command, scrolling back is allowed while the pixel offset
			// is above 0.
			return (view.ViewInfo?.ResourcePerPixelScrollManager?.ResourceScrollOffset ?? 0) > 0;
		}
	}
	#endregion
	#region NavigateResourcePageBackwardWinCommand
	public class NavigateResourcePageBackwardWinCommand : NavigateResourcePageBackwardCommand {
		public NavigateResourcePageBackwardWinCommand(ISchedulerCommandTarget target) : base(target) { }
		protected internal override void ExecuteCore() {
			SchedulerControl control = Control?.Owner as SchedulerControl;
			TimelineView view = control?.ActiveView as TimelineView;
			if (view == null || !view.IsPerPixelScroll()) {
				base.ExecuteCore();
				return;
			}
			Drawing.Internal.TimelineResourceScrollManager manager = view.ViewInfo?.ResourcePerPixelScrollManager;
			if (manager == null)
				return;
			control.BeginUpdate();
			try {
				// One page is LargeChange pixels back, stopping at 0. The index is then derived
				// from the new offset.
				manager.ResourceScrollOffset = Math.Max(0, manager.ResourceScrollOffset - manager.LargeChange);
				// Truncation picks the row at the top. With LargeChange 300, offset 420 drops to
				// 120; a 50-pixel container then gives 2.4, so the index is 2.
				view.FirstVisibleResourceIndex = (int)manager.CalcExactlyFirstVisibleIndex();
				control.UpdateResourceScrollBarValue();
				control.ApplyChanges(SchedulerControlChangeType.NavigatorResourceScrolling | SchedulerControlChangeType.ResourceScrolling);
			}
			finally {
				control.EndUpdate();
			}
		}
		protected internal override bool CanScrollBackward() {
			SchedulerControl control = Control?.Owner as SchedulerControl;
			TimelineView view = control?.ActiveView as TimelineView;
			if (view == null || !view.IsPerPixelScroll())
				return base.CanScrollBackward();
			// A missing manager counts as offset 0 and disables the command.
			return (view.ViewInfo?.ResourcePerPixelScrollManager?.ResourceScrollOffset ?? 0) > 0;
		}
	}
	#endregion
}
