/*
 * Builds two settings rows, one for music volume and one for effects volume. Each row has a title,
 * a track sprite, "-" and "+" glyphs and a 0–1 slider that starts at the stored value in
 * Config.audio. Every slider change is applied to the matching manager's volume at once, written
 * back into Config.audio, and saved. SettiningFloatSlider is the slider both rows share: it sets
 * up the common green track and takes the runner sprite from the caller, so each row gets its own
 * handle.
 */
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Font;
using LanteTra.UI.Advanced;
using Durak.Progress;
using Rect = LanteTra.UI.Rect;

namespace Durak.UI
{
  class SoundController : Rect
  {
    public SoundController()
    {
      Atlas SettingsAtlas = Atlas.Get("mainmenu");
      Style( "center:0sh;top:0.145sh;width:0.45sh;height:0.12sh;z-index:5;" );
      SetName( "Sound" );

      Label soundTitle = new Label(new Unit(0.033f,SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetLocalization( "settings.music.title" ).Style("top:0sh;center:0sh;color:#1b4669;").AppendTo( this ).SetName( "soundTitle" ) as Label;

      TexturedRect soundProgressBlue = new TexturedRect().SetSprite( SettingsAtlas["set_progress_blue"] ).Style( "center:0sh;top:0.057sh;" ).SetName( "soundProgressBlue" ).AppendTo( this ) as TexturedRect;

      // The "-" and "+" glyphs are plain labels placed 0.207sh either side of center; they have no
      // tap handlers here.
      Label soundMinus = new Label( new Unit(0.075f,SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText("-").Style("top:0.021sh;center:-0.207sh;color:#1b4669;").AppendTo(this).SetName("soundMinus") as Label;
      Label soundPlus = new Label( new Unit(0.075f,SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText("+").Style("top:0.021sh;center:0.207sh;color:#1b4669;").AppendTo(this).SetName("soundPlus") as Label;

      // The slider range is 0 to 1, starting at the saved music volume, so the slider position
      // matches the stored setting when the panel opens.
      SettiningFloatSlider soundSlider = new SettiningFloatSlider( 0.0f,1.0f, Config.audio.music , SettingsAtlas["slider_sound"] );
      soundSlider.Style( "center:0sh;top:0.058sh;width:0.346sh;z-index:2;" );
      soundSlider.AppendTo( this );

      // On each change the volume is applied live, stored into Config.audio.music and saved, so
      // the setting persists without a separate confirm step.
      soundSlider.onChange +=
            delegate( FloatSlider s, float v )
              {
                  MusicManager.globalVolume = v;
                Config.audio.music = v;
                Config.audio.Save();
              };

    }
  }
  
  /// <summary>
  /// Same layout as the music row but 0.11sh lower (top 0.255 against 0.145), bound to the effects
  /// volume and its own runner sprite.
  /// </summary>
  class EffectController : Rect
  {
      public EffectController()
      {
          Style("center:0sh;top:0.255sh;width:0.45sh;height:0.12sh;z-index:5;");
          SetName("Effects");

          Atlas SettingsAtlas = Atlas.Get("mainmenu");

          Label effectsTitle = new Label(new Unit(0.033f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetLocalization("settings.effects.title").Style("top:0sh;center:0sh;color:#1b4669;").AppendTo(this).SetName("effectsTitle") as Label;

          TexturedRect effectsProgressBlue = new TexturedRect().SetSprite(SettingsAtlas["set_progress_blue"]).Style("center:0sh;top:0.057sh;").SetName("effectsProgressBlue").AppendTo(this) as TexturedRect;

          Label soundMinus = new Label( new Unit(0.075f,SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText("-").Style("top:0.021sh;center:-0.207sh;color:#1b4669;").AppendTo(this).SetName("soundMinus") as Label;
          Label soundPlus = new Label( new Unit(0.075f,SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText("+").Style("top:0.021sh;center:0.207sh;color:#1b4669;").AppendTo(this).SetName("soundPlus") as Label;

          SettiningFloatSlider effectsSlider = new SettiningFloatSlider( 0.0f,1.0f, Config.audio.effects , SettingsAtlas["slider_effects"] );
          effectsSlider.Style( "center:0sh;top:0.058sh;width:0.346sh;z-index:2;" );
          effectsSlider.AppendTo( this );

          effectsSlider.onChange += delegate( FloatSlider s, float v )
              {
                  // Effects changes drive SoundManager.interfaceVolume rather than the music
                  // manager, and are saved the same way on every change.
                  SoundManager.interfaceVolume = v;
                  Config.audio.effects = v;
                  Config.audio.Save();
              };
      }
  }
  
 /// <summary>
 /// Slider shared by both volume rows; the track visuals are fixed here, and only the range, the
 /// start value and the runner sprite vary per caller.
 /// </summary>
 public class SettiningFloatSlider : FloatSlider
{
  private Atlas atlas;

  public SettiningFloatSlider( float min, float max, float current, AtlasSprite runnerSprite )
          : base( min, max, current )
  {
    atlas = Atlas.Get( "mainmenu" );
    // The track is stretched from the green progress sprite using screen-height sizes, so it
    // scales with screen height like the rest of the panel.
    SetStretch( new ScreenHeight( 0.015f ), new ScreenHeight( 0.027f ), atlas["set_progress_green"], new Unit( 21f ) );
    // The runner is drawn with the sprite passed in, offset by -0.017sh.
    SetRunner( new ScreenHeight( -0.017f ), runnerSprite);

    SetOuter( true, null );
    stretching = true;
  }
}
}
