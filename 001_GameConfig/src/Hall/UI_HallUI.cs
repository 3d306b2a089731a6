/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace Hall
{
	public partial class UI_HallUI : GComponent
	{
		public GButton m_StartSeason;
		public const string URL = "ui://qz3gmoo8125l30";

		public static UI_HallUI CreateInstance()
		{
			return (UI_HallUI)UIPackage.CreateObject("Hall", "HallUI");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			// Takes child index 2 as the start button; the earlier children are not bound.
			m_StartSeason = (GButton)GetChildAt(2);
		}
	}
}
