/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace MainUI
{
	public partial class UI_MainUI : GComponent
	{
		public GComponent m_View;
		public GComponent m_Tip;

		public const string URL = "ui://r71rr38pue300";

		public static UI_MainUI CreateInstance()
		{
			return (UI_MainUI)UIPackage.CreateObject("MainUI", "MainUI");
		}

		/// <summary>
		/// The children are bound by their position in the layout.
		/// </summary>
		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);

			// The view is child 0 and the tip container is child 1.
			m_View = (GComponent)GetChildAt(0);
			m_Tip = (GComponent)GetChildAt(1);
		}
	}
}
