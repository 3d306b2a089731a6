/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace Hall
{
	public partial class UI_HallSeason : GComponent
	{
		public GTextField m_SeasonName;
		public const string URL = "ui://qz3gmoo8125l31";

		public static UI_HallSeason CreateInstance()
		{
			return (UI_HallSeason)UIPackage.CreateObject("Hall", "HallSeason");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			// Takes child index 1; child 0 is not bound.
			m_SeasonName = (GTextField)GetChildAt(1);
		}
	}
}
