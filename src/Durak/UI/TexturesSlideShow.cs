using System;
using System.Collections.Generic;
using LanteTra.UI;
using UnityEngine;
using Rect = LanteTra.UI.Rect;

namespace Durak.UI
{
	/// <summary>
	/// Drives a chest opening: UseChest plays the chest frames one after another and rests on
	/// permaChest; then each tap shows the next reward slide. The tap after the last slide raises
	/// showPrizes, and the tap after that raises onEnded.
	/// </summary>
	public class TexturesSlideShow : Rect
	{
		const float frameTime = 0.08f;

		readonly List<TexturedRect> frames = new List<TexturedRect>();
		readonly List<TexturedRect> slides = new List<TexturedRect>();
		public TexturedRect permaChest;
		public event Action showPrizes;
		public event Action onEnded;

		bool playing;
		bool prizesShown;
		int currentSlide = -1;

		/// <summary>
		/// Reward slides (ChestRewardsOpening) queue up for the taps; anything else is a chest
		/// frame.
		/// </summary>
		public void Add(TexturedRect slide)
		{
			if (slide is ChestRewardsOpening)
				slides.Add(slide);
			else
				frames.Add(slide);
		}

		public void UseChest()
		{
			playing = true;
			ShowFrame(0);
		}

		void ShowFrame(int index)
		{
			if (index > 0)
				frames[index - 1].Hide();
			if (index == frames.Count)
			{
				Reveal(permaChest);
				playing = false;
				return;
			}
			Reveal(frames[index]);
			frames[index].Animate(frameTime, () => ShowFrame(index + 1));
		}

		/// <summary>
		/// The chest frames are built transparent and hidden.
		/// </summary>
		static void Reveal(TexturedRect frame)
		{
			frame.SetColor(Color.white);
			frame.Show();
		}

		public void tap(FingerTouchState touch)
		{
			if (playing)
				return;
			if (prizesShown)
			{
				if (onEnded != null)
					onEnded();
				return;
			}
			if (currentSlide < 0)
				permaChest.Hide();
			else
				slides[currentSlide].Hide();
			currentSlide++;
			if (currentSlide < slides.Count)
			{
				slides[currentSlide].FadeIn(0.2f);
				return;
			}
			prizesShown = true;
			if (showPrizes != null)
				showPrizes();
		}
	}
}
