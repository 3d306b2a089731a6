/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace Common
{
	public partial class UI_ButtonDefault : GButton
	{
		public GGraph m_bg;
		public GTextField m_name;

		public const string URL = "ui://k5vyqumw125l36";

		public static UI_ButtonDefault CreateInstance()
		{
			return (UI_ButtonDefault)UIPackage.CreateObject("Common", "ButtonDefault");
		}

		/// <summary>
		/// Children are taken by index, so reordering them in the layout breaks these casts.
		/// </summary>
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			// Expects the background graph at index 0 and the name text at index 1.
			m_bg = (GGraph)GetChildAt(0);
			m_name = (GTextField)GetChildAt(1);
		}
	}
}
