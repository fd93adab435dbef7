/*
 * Paints the buttons on scheduler resource-category headers with the active skin.
 * SchedulerButtonSkinPainterBase picks a background skin element, preferring the
 * scheduler-specific one and otherwise using a fallback, and enforces that element's minimum size
 * on button bounds. For scheduler buttons it slices the scheduler element's glyph strip into
 * images and lets the subclass choose the four it keeps. If the strip is missing, it cuts images
 * from tab, common or navigator skin elements instead. The tab-area and tab-header panel skin
 * painters each supply the matching concrete button painter.
 */
#region Using directives
using System;
using System.Linq;
using System.Drawing;

using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors.Drawing;
using DevExpress.Skins;
using DevExpress.Utils.Paint;
using DevExpress.Utils.Drawing.Helpers;
using DevExpress.XtraEditors.ButtonPanel;
using DevExpress.XtraScheduler.Drawing;
using DevExpress.XtraScheduler.Buttons.Internal;
using DevExpress.XtraScheduler.Buttons;
using DevExpress.XtraEditors.ViewInfo;
#endregion
namespace DevExpress.XtraScheduler.Drawing {
	/// <summary>
	/// Tab-area variant: uses the scheduler tab-area-button element, falls back to the editors
	/// navigator button, and keeps glyphs only for the add button.
	/// </summary>
	public class SchedulerTabAreaButtonSkinPainter : SchedulerButtonSkinPainterBase {
		public SchedulerTabAreaButtonSkinPainter(UserLookAndFeel provider) : base(provider) { }
		protected override SkinElement GetDefaultButtonSkinElement() {
			return EditorsSkins.GetSkin(SkinProvider)[EditorsSkins.SkinNavigatorButton];
		}
		protected override SkinElement GetButtonSkinElement() {
			return SkinPainterHelper.GetSkinElement(LookAndFeel, SchedulerSkins.SkinTabAreaButton);
		}
		/// <summary>
		/// Copies the first four strip images for the add button, so the strip needs at least four
		/// frames; any other button gets an empty collection with the same image size.
		/// </summary>
		protected override DevExpress.Utils.ImageCollection GetSkinnedGlyphs(DevExpress.Utils.ImageCollection images, IBaseButton button) {
			DevExpress.Utils.ImageCollection cache = new DevExpress.Utils.ImageCollection();
			cache.ImageSize = images.ImageSize;
			if (button is AddResourceSchedulerButton) {
				cache.Images.Add(images.Images[0]); 
				cache.Images.Add(images.Images[1]); 
				cache.Images.Add(images.Images[2]); 
				cache.Images.Add(images.Images[3]); 
			}
			return cache;
		}
	}
	#region SchedulerButtonSkinPainterBase
	public abstract class SchedulerButtonSkinPainterBase : BaseButtonSkinPainter {
		protected SchedulerButtonSkinPainterBase(UserLookAndFeel provider)
			: base(provider) {
			this.LookAndFeel = provider;
		}
		protected UserLookAndFeel LookAndFeel { get; private set; }
		#region IBaseButtonPainter Members
		protected abstract SkinElement GetButtonSkinElement();
		protected abstract SkinElement GetDefaultButtonSkinElement();
		protected abstract DevExpress.Utils.ImageCollection GetSkinnedGlyphs(DevExpress.Utils.ImageCollection images, IBaseButton button);
		/// <summary>
		/// Grows each dimension of the base bounds to at least the background's MinSize, e.g. 14x14
		/// with MinSize 18x16 becomes 18x16; with no background the minimum is 0x0 and the bounds
		/// are unchanged.
		/// </summary>
		public override Rectangle CalcBoundsByClientRectangle(ObjectInfoArgs e, Rectangle client) {
			Rectangle r = base.CalcBoundsByClientRectangle(e, client);
			Size size = new Size();
			SkinElement background = this.GetBackground();
			if (background != null) size = background.Size.MinSize;
			return CheckMinSize(r, size);
		}
		/// <summary>
		/// Reads the background's horizontal offset and assumes GetBackground returns an element.
		/// </summary>
		internal int GetButtonHorizontalOffset() {
			SkinElement background = GetBackground();
			return background.Offset.Offset.X;
		}
		#endregion
		#region GetBG
		/// <summary>
		/// Sealed so every subclass uses the same order: its scheduler skin element first, and the
		/// default element only when the skin lacks it.
		/// </summary>
		protected sealed override SkinElement GetBackground() {
			SkinElement el = GetButtonSkinElement();
			if (el != null) return el;
			return GetDefaultButtonSkinElement();
		}
		#endregion
		/// <summary>
		/// Buttons that are not DefaultSchedulerButton use the base lookup. For scheduler buttons,
		/// an ImageCollection already in Properties.Glyphs has its images and itself disposed
		/// before new glyphs are returned.
		/// </summary>
		protected override DevExpress.Utils.ImageCollection GetGlyphs(IBaseButton button) {
			if (!(button is DefaultSchedulerButton)) return base.GetGlyphs(button);
			if (button.Properties.Glyphs != null && button.Properties.Glyphs is DevExpress.Utils.ImageCollection) {
				DevExpress.Utils.ImageCollection images = button.Properties.Glyphs as DevExpress.Utils.ImageCollection;
				foreach (Image img in images.Images) img.Dispose();
				images.Dispose();
			}
			// A null strip means the scheduler element has no glyph frames, which switches to the
			// default-image path.
			using (DevExpress.Utils.ImageCollection images = GetSchedulerSkinButtonImages()) {
				if (images == null) return GetGlyphsFromDefaultImages(button);
				return GetSkinnedGlyphs(images, button);
			}
		}
		/// <summary>
		/// Only the state-specific skin background is drawn; glyph drawing and the image index are
		/// switched off, so the element draws no image of its own.
		/// </summary>
		protected override void DrawStandartBackground(GraphicsCache cache, BaseButtonInfo info) {
			SkinElementInfo elementInfo = new SkinElementInfo(GetBackground(info), info.Bounds);
			elementInfo.AllowDrawGlyph = false;
			elementInfo.ImageIndex = -1;
			elementInfo.State = info.State;
			if (info.State != ObjectState.Normal) elementInfo.ImageIndex = -1;
			ObjectPainter.DrawObject(cache, GetBackgroundSkinElementPainter(), elementInfo);
		}
		#region implementation
		/// <summary>
		/// Splits the scheduler element's glyph into ImageCount equal frames along its layout, e.g.
		/// a horizontal 64x16 strip with 4 frames gives 16x16 images. Returns null when the element
		/// or its frames are absent; the glyph is read inside a SafeForcedSkinElementDpiChange
		/// scope built with this painter's ForcedScaleFactor.
		/// </summary>
		DevExpress.Utils.ImageCollection GetSchedulerSkinButtonImages() {
			SkinElement el = GetButtonSkinElement();
			if (el == null)
				return null;
			using(SafeForcedSkinElementDpiChange.Create(el, this.ForcedScaleFactor, false)) { 
				SkinGlyph image = el.Glyph;
				int imgCount = image?.ImageCount ?? 0;
				if (imgCount == 0) return null;
				DevExpress.Utils.ImageCollection images = new DevExpress.Utils.ImageCollection();
				bool isImageStripVertical = image.Layout == SkinImageLayout.Vertical;
				if (isImageStripVertical) {
					images.ImageSize = new Size(image.Image.Width, image.Image.Height / image.ImageCount);
					images.Images.AddImageStripVertical(image.Image);
				} else {
					images.ImageSize = new Size(image.Image.Width / image.ImageCount, image.Image.Height);
					images.Images.AddImageStrip(image.Image);
				}
				return images;
			}
		}
		#region Utils
		Rectangle CheckMinSize(Rectangle client, Size minSize) {
			client.Size = new Size(Math.Max(client.Size.Width, minSize.Width), Math.Max(client.Size.Height, minSize.Height));
			return client;
		}
		#endregion
		#endregion
		#region not sup
		/// <summary>
		/// Appends imageCount frames starting at startIndex, from the element's glyph or, without
		/// one, its image. Vertical strips are read by row and horizontal ones by column, and each
		/// pass resets ImageSize to the frame size. Example: a vertical 16x128 strip with 8 frames,
		/// startIndex 7 and count 1 takes the last 16x16 row. Returns false when neither a glyph
		/// nor an image is found.
		/// </summary>
		bool LoadImages(DevExpress.Utils.ImageCollection targetImages, SkinElement skinElement, int startIndex, int imageCount) {
			using (SafeForcedSkinElementDpiChange.Create(skinElement, this.ForcedScaleFactor, false)) {
				SkinImage image = skinElement?.Glyph ?? skinElement?.Image;
				if (image == null)
					return false;
				bool isImageStripVertical = image.Layout == SkinImageLayout.Vertical;
				for (int index = startIndex; index < startIndex + imageCount; index++) {
					int width, height;
					Image img;
					if (isImageStripVertical) {
						width = image.Image.Width;
						height = image.Image.Height / image.ImageCount;
						img = targetImages.Images.GetImageFromCollection(image.Image, width, height, 0, index);
					}
					else{
						width = image.Image.Width/image.ImageCount;
						height = image.Image.Height;
						img = targetImages.Images.GetImageFromCollection(image.Image, width, height, index, 0);
						
					}
					targetImages.ImageSize = new Size(width, height);
					
					targetImages.AddImage(img);
				}
			}
			return true;
		}
		/// <summary>
		/// Fallback glyphs: the close button takes four frames from the tab page button element.
		/// The add button takes one frame from the common glyph element, or navigator frame 6 if
		/// that load fails. Other buttons get an empty collection.
		/// </summary>
		DevExpress.Utils.ImageCollection GetGlyphsFromDefaultImages(IBaseButton button) {
			DevExpress.Utils.ImageCollection images = new DevExpress.Utils.ImageCollection();
			if (button is CloseResourceSchedulerButton) {
				LoadImages(images, TabSkins.GetSkin(SkinProvider)[TabSkins.SkinTabPageButton], 0, 4);
			}
			if (button is AddResourceSchedulerButton) {
				if (!LoadImages(images, CommonSkins.GetSkin(SkinProvider)[CommonSkins.SkinGlyph], 7, 1))
					if (!LoadImages(images, CommonSkins.GetSkin(SkinProvider)[CommonSkins.SkinGlyph], 7, 1))
						if (!LoadImages(images, EditorsSkins.GetSkin(SkinProvider)[EditorsSkins.SkinNavigator], 6, 1))
							LoadImages(images, EditorsSkins.GetSkin(SkinProvider)[EditorsSkins.SkinNavigator], 6, 1);
				// Repeats the first frame so the add button ends with four images, like the
				// skinned path; this needs one of the loads above to have added a frame.
				images.Images.Add(images.Images[0]);
				images.Images.Add(images.Images[0]);
				images.Images.Add(images.Images[0]);
			}
			
			return images;
		}
		#endregion
	}
	#endregion
	#region SchedulerTabAreaButtonPanelPainter
	/// <summary>
	/// Plain panel painter with no overrides; the skin variant below supplies the scheduler button
	/// painter.
	/// </summary>
	public class SchedulerTabAreaButtonPanelPainter : BaseButtonsPanelPainter {
	}
	#endregion
	#region SchedulerTabAreaButtonPanelSkinPainter
	public class SchedulerTabAreaButtonPanelSkinPainter : BaseButtonsPanelSkinPainter {
		public SchedulerTabAreaButtonPanelSkinPainter(UserLookAndFeel provider)
			: base(provider) {
		}
		/// <summary>
		/// Provider is cast back to UserLookAndFeel, which the constructor guarantees by its
		/// parameter type.
		/// </summary>
		UserLookAndFeel LookAndFeel { get { return (UserLookAndFeel)Provider; } }
		/// <summary>
		/// Each call creates a new button painter bound to the panel's look and feel.
		/// </summary>
		public override BaseButtonPainter GetButtonPainter() {
			return new SchedulerTabAreaButtonSkinPainter(LookAndFeel);
		}
	}
	#endregion
	#region SchedulerTabHeaderButtonPanelPainter
	public class SchedulerTabHeaderButtonPanelPainter : BaseButtonsPanelPainter {
	}
	#endregion
	#region SchedulerTabHeaderButtonPanelSkinPainter
	public class SchedulerTabHeaderButtonPanelSkinPainter : BaseButtonsPanelSkinPainter {
		public SchedulerTabHeaderButtonPanelSkinPainter(UserLookAndFeel provider)
			: base(provider) {
		}
		UserLookAndFeel LookAndFeel { get { return (UserLookAndFeel)Provider; } }
		public override BaseButtonPainter GetButtonPainter() {
			return new SchedulerTabHeaderButtonSkinPainter(LookAndFeel);
		}
	}
	#endregion
	#region SchedulerTabHeaderButtonSkinPainter
	/// <summary>
	/// Tab-header variant: uses the scheduler tab-header-button element, falls back to the tab page
	/// button, and keeps glyphs only for the close button.
	/// </summary>
	public class SchedulerTabHeaderButtonSkinPainter : SchedulerButtonSkinPainterBase {
		public SchedulerTabHeaderButtonSkinPainter(UserLookAndFeel provider) : base(provider) { }
		/// <summary>
		/// Reads the text distance integer from the scheduler tab-header-button skin, with 0 as the
		/// default.
		/// </summary>
		internal int GetTextButtonDistance() {
			return SkinPainterHelper.GetSkinIntegerProperty(LookAndFeel, SchedulerSkins.SkinTabHeaderButton, SchedulerSkins.OptTabHeaderButtonTextDistance, 0);
		}
		protected override SkinElement GetDefaultButtonSkinElement() {
			return TabSkins.GetSkin(SkinProvider)[TabSkins.SkinTabPageButton];
		}
		protected override SkinElement GetButtonSkinElement() {
			return SkinPainterHelper.GetSkinElement(LookAndFeel, SchedulerSkins.SkinTabHeaderButton);
		}
		/// <summary>
		/// Copies the same four frames as the tab-area painter, but for the close button.
		/// </summary>
		protected override DevExpress.Utils.ImageCollection GetSkinnedGlyphs(DevExpress.Utils.ImageCollection images, IBaseButton button) {
			DevExpress.Utils.ImageCollection cache = new DevExpress.Utils.ImageCollection();
			cache.ImageSize = images.ImageSize;
			if (button is CloseResourceSchedulerButton) {
				cache.Images.Add(images.Images[0]); 
				cache.Images.Add(images.Images[1]); 
				cache.Images.Add(images.Images[2]);
				cache.Images.Add(images.Images[3]);
			}
			return cache;
		}
	}
	#endregion
}
