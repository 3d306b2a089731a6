/** This is an automatically generated class by FairyGUI. Please do not modify it. **/

using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

namespace Common
{
	public partial class UI_TipTitleItem : GComponent
	{
		public const string URL = "ui://k5vyqumw125l35";

		public static UI_TipTitleItem CreateInstance()
		{
			return (UI_TipTitleItem)UIPackage.CreateObject("Common", "TipTitleItem");
		}

		public override void ConstructFromXML(XML xml)
		{
			base.ConstructFromXML(xml);
		}
	}
}
