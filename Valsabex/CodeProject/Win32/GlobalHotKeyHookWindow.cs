using System.Windows.Forms;

namespace CodeProject.Win32
{
	public delegate void MessageEventHandler( object Sender, ref Message msg, ref bool Handled );


	#region Enumerations
	/* Enumeration: Modifiers
	 * 
	 * Summary:
	 * The modifier keys to use with the hot key. You can specify
	 * a combination of modifiers.
	 * 
	 * MOD_ALT - Either ALT key must be used.
	 * MOD_CONTROL - Either CTRL key must be used.
	 * MOD_SHIFT - Either SHIFT key must be used.
	 * MOD_WIN - Either WINDOWS key was held down. These keys are labeled with 
	 * the Microsoft Windows logo. Keyboard shortcuts that involve the 
	 * WINDOWS key are reserved for use by the operating system
	 */
	public enum Modifiers
	{
		MOD_ALT = 0x00001,
		MOD_CONTROL = 0x00002,
		MOD_SHIFT = 0x00004,
		MOD_WIN = 0x00008
	}
	#endregion
}
