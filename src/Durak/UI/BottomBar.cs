/*
 * Declares a bottom-bar rect whose constructor takes an environment but sets nothing up.
 */
using System;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animator;
using LanteTra.UI.Font;
using UnityEngine;
using static LanteTra.UI.Rect;
using static Durak.UI.AnchorButton;


/// <summary>
/// Глобальный класс нижней полосы.
/// </summary>
namespace Durak.UI
{
    public class BottomBar : LanteTra.UI.Rect
    {
		public BottomBar(LanteTra.Environment environment)
		{
		}
	}
}
