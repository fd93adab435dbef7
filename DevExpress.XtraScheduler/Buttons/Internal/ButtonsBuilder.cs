/*
 * Adds built-in buttons to the button panels of resource-category headers: an add button for the
 * tab area and a close button for each header tab. Whether each is added depends on the
 * scheduler's resource-category view options, which are captured when the builder is created. Each
 * BuildButtons overload wraps its work in BeginUpdate/EndUpdate on the header's panel. It then
 * merges the matching appearance into every button in the panel and points each button back at
 * that panel.
 */
using DevExpress.XtraEditors.ButtonPanel;
using DevExpress.XtraScheduler.Drawing;
using DevExpress.Utils;

namespace DevExpress.XtraScheduler.Buttons.Internal {
	using DevExpress.XtraScheduler.Buttons;
	using DevExpress.XtraScheduler.Native;

	#region ButtonsBuilder
	internal class ButtonsBuilder {
		/// <summary>
		/// The two show flags are copied here, so a builder reflects the option values as they were
		/// when it was constructed.
		/// </summary>
		public ButtonsBuilder(SchedulerControl control, AppearanceObject tabAreaButtonAppearance, AppearanceObject tabButtonAppearance) {
			TabAreaButtonAppearance = tabAreaButtonAppearance;
			TabButtonAppearance = tabButtonAppearance;

			ResourceCategoryOptions options = control.OptionsView.ResourceCategories;
			this.UserTabAreaButtons = options.TabAreaButtons;
			this.UserTabButtons = options.TabHeaderButtons;
			this.ShowCloseButton = options.ShowCloseButton;
			this.ShowAddButton = options.ShowAddButton;
		}

		AppearanceObject TabAreaButtonAppearance { get; set; }
		AppearanceObject TabButtonAppearance { get; set; }
		BaseButtonCollection UserTabAreaButtons { get; set; }
		BaseButtonCollection UserTabButtons { get; set; }
		bool ShowCloseButton { get; set; }
		bool ShowAddButton { get; set; }

		public void BuildButtons(TabArea header) {
			header.ButtonsPanel.BeginUpdate();
			if (this.ShowAddButton) {
				AddResourceSchedulerButton button = new AddResourceSchedulerButton();
				// The new button carries the header's resource and category in its ButtonInfo,
				// tying it to this header.
				AssignHeaderProperties(button, header);
				AppearanceHelper.Combine(button.Appearance, button.Appearance, TabAreaButtonAppearance);
				button.Visible = true;
				button.Enabled = true;
				header.ButtonsPanel.Buttons.AddButtonInternal(button);
			}
			// Every button in the panel, including one just added, gets the tab-area appearance
			// and a back reference to the panel; foreach casts each entry to SchedulerButton, so
			// the panel is expected to hold only that type.
			foreach (SchedulerButton button in header.ButtonsPanel.Buttons) {
				AppearanceHelper.Combine(button.Appearance, button.Appearance, TabAreaButtonAppearance);
				button.ButtonsPanel = header.ButtonsPanel;
			}
			header.ButtonsPanel.EndUpdate();
		}
		/// <summary>
		/// Same flow as the tab-area overload for a single tab; the close button gets its
		/// appearance only in the loop below, where TabButtonAppearance is merged into all buttons.
		/// </summary>
		public void BuildButtons(SchedulerHeaderTab header) {
			header.ButtonsPanel.BeginUpdate();
			if (this.ShowCloseButton) {
				CloseResourceSchedulerButton button = new CloseResourceSchedulerButton();
				AssignHeaderProperties(button, header);
				button.Visible = true;
				button.Enabled = true;
				header.ButtonsPanel.Buttons.AddButtonInternal(button);
			}
			foreach (SchedulerButton button in header.ButtonsPanel.Buttons) {
				AppearanceHelper.Combine(button.Appearance, button.Appearance, TabButtonAppearance);
				button.ButtonsPanel = header.ButtonsPanel;
			}
			header.ButtonsPanel.EndUpdate();
		}
		/// <summary>
		/// Taking SchedulerHeader lets both the tab-area and header-tab overloads share this step.
		/// </summary>
		void AssignHeaderProperties(SchedulerButton button, SchedulerHeader header) {
			button.ButtonInfo.Resource = header.Resource;
			button.ButtonInfo.ResourceCategory = header.ResourceCategory;
		}
	}
	#endregion
}
