/*
 * Tracks pixel-level vertical scrolling of resource rows in a timeline view. It turns a pixel
 * offset into fractional first and last visible row indices and into scrollbar values. UpdateState
 * clamps the offset to the total content height, recomputes the indices, and sets Maximum,
 * SmallChange and LargeChange; those getters call it again whenever UpdateVisibleResourceIndices
 * has cleared Valid. DoPixelFirstOperation holds a shared locker while it runs, and the
 * locked-if-not-locked calls in UpdateState and UpdateVisibleResourceIndices go through that same
 * locker. For painting, BeginResourceScroll builds a translation matrix from CalculatePaintOffset,
 * ApplyScrollModifier uses it, and EndResourceScroll disposes it.
 */
using System;
using System.Linq;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Drawing.Helpers;
using DevExpress.XtraScheduler.Drawing;
using DevExpress.XtraScheduler.Localization;
using DevExpress.XtraScheduler.Native;
namespace DevExpress.XtraScheduler.Drawing.Internal {
	internal class TimelineResourceScrollManager: IPerPixelScrollInfo {
		int maximum, largeChange, smallChange;
		public TimelineResourceScrollManager(TimelineView view) {
			this.View = view;
		}
		public IDxMatrix ScrollMatrix { get; set; }
		public double FirstVisibleIndex { get; private set; }
		public double LastVisibleIndex { get; private set; }
		/// <summary>
		/// Partly visible rows count too: first 1.5 and last 4.2 give Ceiling(4.2) - Floor(1.5) = 5
		/// - 1 = 4.
		/// </summary>
		public int VisibleResourceCount { get { return (int)(Math.Ceiling(LastVisibleIndex) - Math.Floor(FirstVisibleIndex)); } }
		public int ResourceScrollOffset { get; set; }
		/// <summary>
		/// This getter and the two below recompute the state from the current offset whenever Valid
		/// is false.
		/// </summary>
		public int Maximum { 
			get { 
				if (!Valid) 
					UpdateState(ResourceScrollOffset);
				return maximum; 
			}
			private set { 
				maximum = value; 
			} 
		}
		public int LargeChange { 
			get { 
				if (!Valid) 
					UpdateState(ResourceScrollOffset);
				return largeChange; 
			} 
			private set { 
				largeChange = value; 
			} 
		}
		public int SmallChange { 
			get { 
				if (!Valid) 
					UpdateState(ResourceScrollOffset);
				return smallChange; 
			} 
			private set { 
				smallChange = value; 
			} 
		}
		SchedulerLocker SetFirstVisibleResourceIndexLocker { get; set; } = new SchedulerLocker();
		bool Valid { get; set; }
		TimelineView View { get; set; }
		IntersectClipper Clipper { get; set; }
		Rectangle ViewPortBounds { get; set; }
		public void DoPixelFirstOperation(Action action) {
			SetFirstVisibleResourceIndexLocker.DoLockedAction(action);
		}
		public void UpdateVisibleResourceIndices(Action<int> setFirstVisibleResourceIndex) {
			// Clearing Valid makes the next read of Maximum, LargeChange or SmallChange run
			// UpdateState again.
			Valid = false;
			UpdateFirstLastVisibleIndices();
			// The callback gets the index truncated, so 2.7 becomes 2.
			SetFirstVisibleResourceIndexLocker.DoLockedActionIfNotLocked(() => setFirstVisibleResourceIndex((int)FirstVisibleIndex));
		}
		public void UpdateState(int scrollOffset) {
			SetFirstVisibleResourceIndexLocker.DoLockedActionIfNotLocked(() => UpdateStateCore(scrollOffset));
		}
		public int CalculatePaintOffset() {
			int firstVisibleIndex = (int)FirstVisibleIndex;
			// Gives the pixel offset inside the first visible row: with offset 250 and 100-pixel
			// containers, index 2 gives 250 - 200 = 50.
			return ResourceScrollOffset - firstVisibleIndex * GetDefaultContainerHeight();
		}
		public void SetFirstVisibleResourceIndex(int firstVisibleResourceIndex) {
			// The offset comes from the view's index, so index 3 with 100-pixel containers gives
			// 300.
			UpdateState((View.FirstVisibleResourceIndex) * GetDefaultContainerHeight());
		}
		public void BeginResourceScroll(GraphicsCache cache) {
			// The matrix moves drawing up by the paint offset, and the viewport bounds are stored
			// for ApplyScrollModifier.
			this.ScrollMatrix = cache.CreateMatrix(1, 0, 0, 1, 0, -CalculatePaintOffset());
			this.ViewPortBounds = GetViewInfo().CalculateResourceScrollAreaBounds();
		}
		public ScrollContainerModifier ApplyScrollModifier(GraphicsCache cache) {
			return new ScrollContainerModifier(cache, ScrollMatrix, ViewPortBounds);
		}
		public void EndResourceScroll() {
			Clipper?.Dispose();
			Clipper = null;
			ScrollMatrix?.Dispose();
			ScrollMatrix = null;
		}
		/// <summary>
		/// Maps the bounds into content pixels relative to the first visible container, then
		/// scrolls just far enough to show them. It returns true only when the offset changes, and
		/// it leaves the indices and Valid alone. For example, index 2, height 100, container top
		/// 10 and bounds Y 5 give 195, so an offset of 250 becomes 195.
		/// </summary>
		public bool EnsureBoundsVisible(Rectangle bounds) {
			int firstVisibleIndex = (int)FirstVisibleIndex;
			TimelineViewInfo viewInfo = GetViewInfo();
			SchedulerViewCellContainer container = viewInfo.GetContainerByIndex(firstVisibleIndex);
			int containerTop = container?.Bounds.Top ?? 0;
			int newVisibleBoundsTop = bounds.Y - containerTop + firstVisibleIndex * GetDefaultContainerHeight();
			// Subtracting the separator means the trailing separator need not fit in the viewport.
			int newVisibleBoundsBottom = bounds.Bottom - containerTop + firstVisibleIndex * GetDefaultContainerHeight() - GetGroupSeparatorWidth();
			int viewPortHeight = GetViewPortHeight();
			if (newVisibleBoundsTop < ResourceScrollOffset) {
				ResourceScrollOffset = newVisibleBoundsTop;
				return true;
			}
			if (newVisibleBoundsBottom > ResourceScrollOffset + viewPortHeight) {
				ResourceScrollOffset = newVisibleBoundsBottom - viewPortHeight;
				return true;
			}
			return false;
		}
		public void Initialize() {
			UpdateState(View.FirstVisibleResourceIndex * GetDefaultContainerHeight());
		}
		public float CalcExactlyFirstVisibleIndex() {
			int viewPortHeight = GetViewPortHeight();
			int totalItemCount = GetTotalItemCount();
			int defaultResourceHeight = GetDefaultContainerHeight();
			// One separator is subtracted because the last resource has none, so 10 items × 100 −
			// 2 = 998.
			int fullScrollHeight = (totalItemCount) * defaultResourceHeight - GetGroupSeparatorWidth();
			int resourceScrollOffset = ResourceScrollOffset;
			// With a viewport of 300 and an offset of 800, the offset is clamped to 698, which
			// gives an index of 6.98. Nothing is stored.
			if (resourceScrollOffset + viewPortHeight > fullScrollHeight)
				resourceScrollOffset = Math.Max(0, fullScrollHeight - viewPortHeight);
			return (float)resourceScrollOffset / (float)defaultResourceHeight;
		}
		public int CalcExactlyMaxResourceScrollOffset() {
			int defaultResourceHeight = GetDefaultContainerHeight();
			int totalItemCount = GetTotalItemCount();
			int fullScrollHeight = (totalItemCount) * defaultResourceHeight - GetGroupSeparatorWidth();
			// This is negative when the content is shorter than the viewport.
			return fullScrollHeight - GetViewPortHeight();
		}
		void UpdateFirstLastVisibleIndices(int delta = 0) {
			// Uses the control's client height, not the viewport height that UpdateStateCore
			// clamps with.
			int viewHeight = View.Control.ClientBounds.Height;
			int totalItemCount = GetTotalItemCount();
			int defaultResourceHeight = GetDefaultContainerHeight();
			int fullScrollHeight = totalItemCount * defaultResourceHeight - GetGroupSeparatorWidth();
			int resourceScrollOffset = ResourceScrollOffset - delta;
			if (resourceScrollOffset + viewHeight > fullScrollHeight)
				resourceScrollOffset = Math.Max(0, fullScrollHeight - viewHeight);
			double firstVisibleIndex = (double)resourceScrollOffset / (double)defaultResourceHeight;
			this.FirstVisibleIndex = firstVisibleIndex;
			// The last index is capped at the item count.
			this.LastVisibleIndex = Math.Min(firstVisibleIndex + (double)viewHeight / (double)defaultResourceHeight, GetTotalItemCount());
		}
		void UpdateStateCore(int scrollOffset) {
			ResourceScrollOffset = scrollOffset;
			Valid = true;
			int defaultResourceHeight = GetDefaultContainerHeight();
			int viewPortHeight = GetViewPortHeight();
			int totalItemCount = GetTotalItemCount();
			int fullScrollHeight = totalItemCount * defaultResourceHeight - GetGroupSeparatorWidth();
			// Clamps to the last full-viewport position, or to 0 when the content fits.
			if (scrollOffset + viewPortHeight > fullScrollHeight) {
				ResourceScrollOffset = scrollOffset = Math.Max(0, fullScrollHeight - viewPortHeight);
			}
			// Inside the last client-height of the content, delta is the overshoot: full 998,
			// client 400 and offset 698 give delta 100, so the indices are computed from 598,
			// giving a first index of 5.98.
			int delta = 0;
			int viewHeight = View.Control.ClientBounds.Height;
			if (scrollOffset > fullScrollHeight - viewHeight && fullScrollHeight > viewHeight) {
				delta = scrollOffset - (fullScrollHeight - viewHeight);
			}
			UpdateFirstLastVisibleIndices(delta);
			Maximum = fullScrollHeight;
			SmallChange = View.ScaleDPI.ScaleHorizontal(10);
			// Capped at Maximum so that one page never exceeds the content.
			LargeChange = Math.Min(viewPortHeight, Maximum);
			Valid = true;
		}
		internal int GetActualContainerHeight(Resource resource) {
			int count = View.FilteredResources.Count;
			// The last filtered resource has no separator below it.
			int separatorHeight = (count != 0 && View.FilteredResources[count - 1] == resource) ? 0 : GetGroupSeparatorWidth();
			return View.ResourceHeight + separatorHeight;
		}
		int GetDefaultContainerHeight() {
			return View.ResourceHeight + GetGroupSeparatorWidth();
		}
		int GetGroupSeparatorWidth() {
			// Prefers the width from the UI cache and otherwise uses the view's own width.
			return View.ViewInfoUICache?.GetVerticalGroupSeparatorWidth(View) ?? View.GroupSeparatorWidth;
		}
		int GetViewPortHeight() {
			TimelineViewInfo viewInfo = GetViewInfo();
			bool valid = viewInfo?.IsValid ?? false;
			if (!valid)
				return View.Control.ViewBounds.Height;
			return viewInfo.CalculateResourceScrollAreaBounds().Height + View.ScaleDPI.ScaleVertical(1);
		}
		int GetTotalItemCount() {
			// Categories are counted instead of resources when there are any.
			return View.FilteredResourceCategories.Count > 0 ? View.FilteredResourceCategories.Count : View.FilteredResources.Count;
		}
		TimelineViewInfo GetViewInfo() {
			return View.ViewInfo;
		}
		Point IPerPixelScrollInfo.PointToScrollPoint(Point point) {
			// Converts a control point to content coordinates by adding the paint offset.
			return new Point(point.X, CalculatePaintOffset() + point.Y);
		}
		Point IPerPixelScrollInfo.GetOffsetPoint() {
			return new Point(0, -CalculatePaintOffset());
		}
	}
}
