/*
 * Shows a row of language flags between left and right arrows and lets the user cycle the active
 * language. The constructor marks the flag matching the current localization prefix, and each
 * arrow tap moves a 1-based index with wrap-around, then calls SwitchLanguage. That method reloads
 * the GUI strings for the chosen prefix, tells labels to refresh and stores the prefix in
 * PlayerPrefs. It then redraws the highlight so only the chosen flag is shown at full brightness.
 * When the atlas has no flag sprite for a prefix, a language item falls back to a white box
 * showing the prefix text.
 */
using System.Collections.Generic;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;
using Durak.Progress;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font.Font;
using Event = LanteTra.UI.Event;

namespace Durak.UI
{
    /// <summary>
    /// One selectable flag tile for a language prefix; a child shadow overlay is what makes it look
    /// selected or not.
    /// </summary>
    class LangItem : TexturedRect
    {
        public TexturedRect shadow;
        public string Prefix;

        public LangItem(string localPrefix)
        {
            Atlas SettingsAtlas = Atlas.Get("mainmenu");

            Prefix = localPrefix;
             // The sprite name is built from the prefix, so prefix "en" needs a sprite named
             // "flag_en".
             if(SettingsAtlas.ContainsSprite("flag_"+localPrefix))
             {
                SetSprite(SettingsAtlas["flag_" + localPrefix]).
                Style("top:0.01sh;").SetName("flag_" + localPrefix);
             }
            else 
            { 
                // Fallback when the sprite is absent: a plain white 0.055 by 0.049 sh tile with
                // the prefix itself drawn in black, so the language stays selectable.
                UnityEngine.Debug.LogWarning("Not Contains Sprite \'flag_" + localPrefix+ "\'"); 
                SetColor(new Color(1,1,1,1)).
                Style("top:0.01sh;width:0.055sh;height:0.049sh;").SetName("flag_" + localPrefix + " NOT SPRITE");
                Label LangPrefLabel = new Label( new Unit(0.04f,SUnit.screenHeight), TextAlign.center, TextVAlign.top).
                SetText(localPrefix).Style("width:100%;height:100%;center:0sh;top:0sh;color:#000;").AppendTo(this).SetName("langPrefLabel_"+localPrefix) as Label;
             }

            // The shadow is appended last and sized 100% so it covers both the flag sprite and the
            // fallback label.
            shadow = new TexturedRect().Style("top:0sh;center:0sh;width:100%;height:100%;").SetName("shadow").AppendTo(this) as TexturedRect;
           
        }

        /// <summary>
        /// A fully transparent shadow leaves the flag at full brightness.
        /// </summary>
        public void Active()
        {
            shadow.SetColor(new Color(0,0,0,0));
        }

        /// <summary>
        /// A 60% black overlay dims a flag that is not the current language.
        /// </summary>
        public void Deactive()
        {
            shadow.SetColor(new Color(0,0,0,0.6f));
        }

    }

    class LanguageSettings : Rect
    {
        Label buttonLangLabel;
        List<LangItem> langItems;

        /// <summary>
        /// 1-based index into Langs; 0 means the current localization prefix was not found in the
        /// list. After any arrow tap it lies in 1..langCount.
        /// </summary>
        int curentLangNum;
        int langCount;
        string[] Langs;

        public LanguageSettings(string[] langs)
        {
            Atlas SettingsAtlas = Atlas.Get("mainmenu");
            Font LocalFont = Font.Get("BlocExtCondC");

            Langs = langs;
            langCount = langs.Length;

            Style("width:0.5sh;height:0.13sh;top:0.455sh;center:0sh;z-index:5;").SetName("Language BLOCK");

            buttonLangLabel = new Label( new Unit(0.04f,SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetLocalization( "settings.language" ).Style("width:100%;height:100%;center:0sh;top:0.07sh;color:#1b4669;").AppendTo(this).SetName("buttonLangLabel") as Label;           
            TexturedRect arrow_left = new TexturedRect().SetSprite( SettingsAtlas["arrow_left"] ).Style( "top:0.069sh;center:-0.15sh;" ).SetName( "arrow_left" ).AppendTo( this ) as TexturedRect;
            TexturedRect arrow_right = new TexturedRect().SetSprite( SettingsAtlas["arrow_right"] ).Style( "top:0.069sh;center:0.15sh;" ).SetName( "arrow_right" ).AppendTo( this ) as TexturedRect;

            curentLangNum = 0;
            langItems = new List<LangItem>();
            for(int i=0;i<langCount;i++)
            {
                // The icons are spread symmetrically around the block center: with 3 languages,
                // startStep = -(2)*0.07/2 = -0.07, giving centers -0.07, 0 and 0.07 sh.
                float step = 0.07f; // шаг смещения ico языков                
                   float startStep = -(langCount - 1) * step / 2;
                   float CenterPos = startStep + (i) * step;

                   langItems.Add(new LangItem(langs[i]).Style("center:"+(CenterPos+"sh;")).AppendTo(this) as LangItem);

                   if(Localization.prefix == langs[i])
                    {
                        langItems[i].Active();
                        // The index is stored as i+1 to keep 0 free for "not found". If a prefix
                        // appears twice in langs, both items are activated, and the index ends on
                        // the later one.
                        curentLangNum = i+1;
                    }
                    else
                    {
                        langItems[i].Deactive();
                    }
            }
        
            // Only a warning; with the index still 0, a right tap moves to 1 (the first language)
            // and a left tap wraps to langCount (the last).
            if(curentLangNum == 0 ) { UnityEngine.Debug.LogWarning("Текущий язык не задан в LanguageSettings.langs[]"); }

            // The slide sound is loaded once and shared by both arrow handlers.
            AudioClip button_slide = Resources.Load("sound/character.avatar.slide") as AudioClip;
            arrow_left.OnTap(
                                (Element s, Event e) => 
                                {
                                    SoundManager.PlayIntarface(button_slide, 1, false, 0, 1);

                                    // Wrap-around: from the first language, and also from the
                                    // unset value 0, a left tap jumps to the last one.
                                    if(curentLangNum <= 1)
                                    {
                                        curentLangNum = langCount;
                                    }
                                    else
                                    {
                                        curentLangNum--;
                                    }

                                    SwitchLanguage();
                                }
                           );

            arrow_right.OnTap(
                              (Element s, Event e) =>
                              {
                                  SoundManager.PlayIntarface(button_slide, 1, false, 0, 1);
                                  // Wrap-around to the first language: with 3 languages, the index
                                  // goes 3 -> 1.
                                  if(curentLangNum == langCount)
                                  {
                                      curentLangNum = 1;
                                  }
                                  else
                                  {
                                      curentLangNum++;
                                  }
                                  SwitchLanguage();
                              }
                              );

        }

        public void SwitchLanguage()
        {
            // The 1-based index is converted back to an array position, so this requires
            // curentLangNum in 1..langCount.
            string newPrefix = Langs[curentLangNum-1];
            UnityEngine.Debug.Log("SwitchLanguage -> curentLangNum: "+curentLangNum+" | "+ newPrefix);
             string resourcePrefix = "local/" + newPrefix + "/GUI/";
             // The strings are loaded before Label.LanguageChanged is called, so the labels
             // refresh against the new texts rather than the old ones.
             Localization.ParceResourceFolder( newPrefix ,resourcePrefix );

             Label.LanguageChanged();
             // The chosen prefix is stored under the "language" key.
             PlayerPrefs.SetString( "language", newPrefix );

              // Every item is redrawn so that only the newly chosen flag is undimmed and the
              // previous one goes dark.
              for(int i=0;i<langCount;i++)
              {
                if (curentLangNum == (i+1))
                {
                    langItems[i].Active();
                }
                else
                {
                    langItems[i].Deactive();
                }
              }

        }

    }
}
