/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace Common
{
	public partial class UI_TipTitleUI : GComponent
	{
		public const string URL = "ui://k5vyqumw125l34";

		public static UI_TipTitleUI CreateInstance()
		{
			return (UI_TipTitleUI)UIPackage.CreateObject("Common", "TipTitleUI");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
		}
	}
}
