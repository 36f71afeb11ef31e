/*
 * Keeps the eleven most recent reports in a fixed buffer and shows them in an on-screen debug
 * console. While the console is closed, it flashes warnings and errors in a banner for a short
 * time instead. Report builds a Report and hands it to AddReport, which shifts the buffer. Update,
 * called each frame with the elapsed time, expires the banner, opens the console on a three-finger
 * vertical swipe and closes it on a one-finger swipe. Opening the console builds one LogLine per
 * slot, and tapping a line opens a full-screen panel with that report's content. Init must run
 * first, since it allocates both buffers.
 */
using System;
using System.Collections.Generic;
using LanteTra.UI;
using LanteTra.UI.Font;

using UnityEngine;

namespace LanteTra.Develop
    {
    public static class DevTools
        {
        #region ReportKits
        /// <summary>
        /// Slot 0 holds the newest report and slot 10 the oldest; a slot stays null until that many
        /// reports have arrived.
        /// </summary>
        static Report[] reports;
        /// <summary>
        /// Row widgets paired index-for-index with reports. They are null until the console is
        /// first opened, and after it is hidden they still point at rows of the removed window
        /// until the next open rebuilds them.
        /// </summary>
        static LogLine[] logLines;
        /// <summary>
        /// Both buffers use this size, while AddReport and its shift loop use 10 as the last index
        /// directly, so the two must stay in step.
        /// </summary>
        const int reportBufferLength = 11;
        /// <summary>
        /// One tappable console row: a transparent strip 0.081 of screen height tall, with a header
        /// label tinted by report level.
        /// </summary>
        class LogLine : TexturedRect
            {
            Label headerLabel;
            Report report;

            public LogLine()
                :base()
                {
                Style("width:100%;height:0.081sh;color:#fff0;");
                headerLabel = new Label(LanteTra.UI.Font.Font.Get("System"), new Unit(0.03f, SUnit.screenHeight), TextAlign.left, TextVAlign.top).SDF_SetThreshold(0.1f, 0.5f).Style("width:100%;height:100%;pixel-correction:0,0.03,0,0.03#sh;").AppendTo(this) as Label;
                // The handler reads whatever report the row holds at tap time, so a row can be
                // reused for other reports without registering the handler again.
                OnTap(delegate (Element s, LanteTra.UI.Event e)
                    {
                    ShowReport();
                    });
                }

            /// <summary>
            /// Replaces the transparent background with 10% white so that neighbouring rows can be
            /// told apart; BildLogStrings calls it for odd indices.
            /// </summary>
            public void SetOdd()
                {
                color = new Color(1, 1, 1, 0.1f);
                }

            /// <summary>
            /// A null report blanks the label and leaves its color as it was. Otherwise the header
            /// is shown and tinted grey for log, orange for warning, and red for both error and
            /// critical.
            /// </summary>
            public void SetReport(Report report)
                {
                this.report = report;
                if (report == null)
                    {
                    headerLabel.SetText(string.Empty);
                    return;
                    }
                headerLabel.SetText(report.header);
                switch (report.level)
                    {
                    case ReportLevel.log: headerLabel.color = new Color(0.8f, 0.8f, 0.8f); break;
                    case ReportLevel.warning: headerLabel.color = new Color(0.9f, 0.6f, 0.0f); break;
                    case ReportLevel.error:
                    case ReportLevel.critical: headerLabel.color = new Color(0.9f, 0f, 0f); break;
                    }
                }

            /// <summary>
            /// Does nothing on an empty row, so taps on unused slots are ignored.
            /// </summary>
            public void ShowReport()
                {
                if (report == null)
                    return;
                ShowFullReport(report);
                }
            }

        /// <summary>
        /// Stores a report and decides how it is shown. The row object at index 10 is taken before
        /// the shift and reused as row 0, so no widget is created or destroyed per report. For
        /// example, with reports A..K in slots 0..10, adding L drops K, moves A..J to slots 1..10
        /// and puts L at 0 in the row that showed K.
        /// </summary>
        static void AddReport(Report report)
            {
            LogLine disposed = logLines[10];

                {

                for (int i = 10; i > 0; i--)
                    {                                       // сдвигаем строки лога, освобождая индекс 0
                    reports[i] = reports[i - 1];
                    logLines[i] = logLines[i - 1];
                    }
                reports[0] = report;                        // новый лог - в начало
                logLines[0] = disposed;
                }

            if (consoleWindow != null)
                {                                           // если отладочная консоль открыта - обновляем освободившуюся строку, репозиционируем
                // Only the recycled row needs new text; the other rows moved together with their
                // reports, so repositioning them is enough to restore the order on screen.
                disposed.SetReport(report);
                RepositionLogStrings();
                return;
                }

            // With the console closed, plain log entries are only buffered. Warnings, errors and
            // critical reports also get a banner and are sent to Metrics.LogError.
            if (report.level == ReportLevel.log)
                return;

            // Restarts the banner's lifetime. Update subtracts frame time and removes the banner
            // once this value drops below zero; for example, with dT of 0.02 the banner lasts
            // about 250 frames.
            fadeTimeout = 5;
            // At most one banner exists: an earlier one that is still attached is removed before
            // the new one is built.
            if (fastLogContainer != null)
                {
                if (!fastLogContainer.removed)
                    {
                    fastLogContainer.Remove();
                    }
                }

            fastLogContainer = new TexturedRect().Style("width:100%;height:0.16sh;z-index:550;color:#000e;")
                .AppendToRoot() as TexturedRect;
            var reportLabel =
                new Label(LanteTra.UI.Font.Font.Get("System"),
                    new Unit(0.03f, SUnit.screenHeight), TextAlign.left, TextVAlign.top).SetText(report.header).SDF_SetThreshold(0.1f, 0.5f)
                .Style("width:100%;height:100%;pixel-correction:0,0.03,0,0.03#sh;color:#444;")
                .AppendTo(fastLogContainer);
            
            switch (report.level)
                {
                case ReportLevel.warning:
                    reportLabel.color = new Color(0.9f, 0.6f, 0.0f);
                    break;
                case ReportLevel.error:
                case ReportLevel.critical:
                    reportLabel.color = new Color(0.9f, 0f, 0f);
                    break;
                }
            Metrics.LogError(report.header, report.content);
            }

        /// <summary>
        /// Entry point used by Environment and Localization to log problems; Init must have run
        /// before it is called.
        /// </summary>
        public static void Report(string reportHeader, string reportContent, ReportLevel level)
            {
            var report = new Report(reportHeader, reportContent, level);
            AddReport(report);
            }

        /// <summary>
        /// Builds a fresh detail overlay inside the console window. It has a dim backdrop, a grey
        /// framed panel 0.6 of screen height tall with a header strip, the content text below, and
        /// a red [X] button that closes it. Any earlier overlay still attached is removed first.
        /// This is only reached from a console row tap, so consoleWindow is set when it runs.
        /// </summary>
        static void ShowFullReport(Report report)
            {
            if (fullDescription != null)
                {
                if (!fullDescription.removed)
                    {
                    fullDescription.Remove();
                    }
                }
            fullDescription = new TexturedRect().Style("width:100%;height:100%;color:#0007;z-index:50;")
                .AppendTo(consoleWindow);
            var rectFull = new TexturedRect().Style("width:100%;height:0.6sh;pixel-correction:0,0.1,0,0.1#sh;z-index:50;color:#888;middle:0px;")
                .AppendTo(fullDescription);
            var rectFullBG = new TexturedRect().Style("width:100%;height:100%;pixel-correction:3;color:#444;")
                .AppendTo(rectFull);
            var headerBG = new TexturedRect().Style("width:100%;height:0.065sh;color:#fff2;")
                .AppendTo(rectFullBG);

            var headerLabel = new Label(LanteTra.UI.Font.Font.Get("System"),
                    new Unit(0.02f, SUnit.screenHeight), TextAlign.left, TextVAlign.top).SDF_SetThreshold(0.1f, 0.5f)
                    .SetText(report.header)
                .Style("width:100%;height:100%;pixel-correction:0,0.07,0,0.07#sh;")
                .AppendTo(headerBG);

            var contentLabel =
                new Label(LanteTra.UI.Font.Font.Get("System"),
                        new Unit(0.015f, SUnit.screenHeight), TextAlign.left, TextVAlign.top).SDF_SetThreshold(0.1f, 0.5f)
                    .SetText(report.content).SetLineHeight(1.1f)
                    .Style("width:100%;height:100%;pixel-correction:0.08,0.03,0,0.03#sh;color:#aaa;")
                    .AppendTo(rectFullBG);

            var xButton = new TexturedRect().Style("width:0.065sh;height:0.065sh;color:#c00;middle:0px;right:0px;")
                .AppendTo(headerBG);
            new Label(LanteTra.UI.Font.Font.Get("System"),
                        new Unit(0.03f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SDF_SetThreshold(0.1f, 0.5f)
                    .SetText("[X]")
                    .AppendTo(xButton)
                .Style("width:100%;height:100%;top:0.001sh;");
            xButton.OnTap(delegate (Element s, LanteTra.UI.Event e)
                    {
                    HideFollReport();
                    });
            }

        /// <summary>
        /// Removing the overlay and clearing the reference makes any repeated close do nothing.
        /// </summary>
        static void HideFollReport()
            {
            if (fullDescription != null)
                {
                fullDescription.Remove();
                fullDescription = null;
                }
            }
        #endregion
        #region Console
        /// <summary>
        /// Called once per frame with the elapsed time; besides expiring the banner, it reads the
        /// active GUI's touches to open or close the console. Opening needs exactly three touches
        /// that all travelled between the bands y &lt; 0.3 and y &gt; 0.7 of screen height, in the
        /// direction given by the first touch. Closing needs a single touch that started above 0.7
        /// and is now below 0.3.
        /// </summary>
        internal static void Update(float dT)
            {
            // Keeps counting down even when no banner is shown; a new banner resets it to 5.
            fadeTimeout -= dT;
            if (fastLogContainer != null)
                {
                if (!fastLogContainer.removed)
                    {
                    if (fadeTimeout < 0.0f)
                        {
                        fastLogContainer.Remove();
                        fastLogContainer = null;
                        }
                    }
                }

            var gui = LanteTra.UI.GUI.active;
            if (gui != null)
                {
                var touches = gui.GetTouhes();

                if (consoleWindow == null)
                    {
                    // Example with screenHeight 1000: each of the three touches must start below y
                    // 300 and now be above 700, or all must start above 700 and now be below 300.
                    // Any other number of touches does nothing.
                    if (touches.Count == 3)
                        {
                        float h = gui.screenHeight;
                        var st = touches[0];
                        if (st.startPosition.y < h * 0.3f && st.position.y > h * 0.7f)
                            {
                            var st2 = touches[1];
                            if (st2.startPosition.y < h * 0.3f && st2.position.y > h * 0.7f)
                                {
                                var st3 = touches[2];
                                if (st3.startPosition.y < h * 0.3f && st3.position.y > h * 0.7f)
                                    {
                                    ShowConsole();
                                    }
                                }
                            }
                        else
                        if (st.position.y < h * 0.3f && st.startPosition.y > h * 0.7f)
                            {
                            var st2 = touches[1];
                            if (st2.position.y < h * 0.3f && st2.startPosition.y > h * 0.7f)
                                {
                                var st3 = touches[2];
                                if (st3.position.y < h * 0.3f && st3.startPosition.y > h * 0.7f)
                                    {
                                    ShowConsole();
                                    }
                                }
                            }
                        }
                    }
                else
                    {
                    if (touches.Count == 1)
                        {
                        var top = gui.screenHeight * 0.3f;
                        var bottom = gui.screenHeight * 0.7f;
                        var st = touches[0];
                        if (st.position.y < top && st.startPosition.y > bottom)
                            {
                            HideConsole();
                            }
                        }
                    }
                }
            }

        /// <summary>
        /// Creates one LogLine per slot, stacked upward from 0.12 of screen height and filled from
        /// the current buffer, so reports added while the console was closed appear when it opens.
        /// Example with screenHeight 1080: the stride is (int)87.48 = 87 and the base is 129.6, so
        /// row i sits at bottom 129.6 + 87i and row 10 sits at 999.6.
        /// </summary>
        private static void BildLogStrings()
            {
            // Truncating to whole pixels gives every row the same integer spacing.
            float stride = (int)(LanteTra.UI.GUI.active.screenHeight * 0.081f);
            float baseHeight = LanteTra.UI.GUI.active.screenHeight * 0.12f;
            for (int i = 0; i < reportBufferLength; i++)
                {
                var line = new LogLine();
                logLines[i] = line;
                line.bottom = new Unit(baseHeight + i * stride);
                line.AppendTo(consoleWindow);
                line.SetReport(reports[i]);
                if (i % 2 != 0)
                    line.SetOdd();
                }
            }

        /// <summary>
        /// Applies the same positions as BildLogStrings to the rotated row objects. It needs every
        /// slot to hold a row, which is only true while the console is open.
        /// </summary>
        private static void RepositionLogStrings()
            {
            float stride = (int)(LanteTra.UI.GUI.active.screenHeight * 0.081f);
            float baseHeight = LanteTra.UI.GUI.active.screenHeight * 0.12f;
            for (int i = 0; i < reportBufferLength; i++)
                {
                logLines[i].bottom = new Unit(baseHeight + i * stride);
                }
            }

        /// <summary>
        /// Non-null exactly while the console is shown; AddReport, ShowConsole and HideConsole
        /// branch on it.
        /// </summary>
        static TexturedRect consoleWindow;
        /// <summary>
        /// Calling it again while the console is open does nothing. It drops any banner and builds
        /// fresh rows from the buffer.
        /// </summary>
        public static void ShowConsole()
            {
            if (consoleWindow != null)
                return;
            consoleWindow = new TexturedRect().Style("width:100%;height:100%;color:#444;z-index:500;").AppendToRoot()
                as TexturedRect;
            if (fastLogContainer != null)
                {
                if (!fastLogContainer.removed)
                    {
                    fastLogContainer.Remove();
                    fastLogContainer = null;
                    }
                }
            BildLogStrings();
            }

        /// <summary>
        /// Only the window is removed; the reports and logLines references are kept, and
        /// ShowConsole builds new rows the next time.
        /// </summary>
        public static void HideConsole()
            {
            if (consoleWindow == null)
                return;
            consoleWindow.Remove();
            consoleWindow = null;
            }
        #endregion

        /// <summary>
        /// The banner shown while the console is closed; it is null or removed when none is
        /// visible.
        /// </summary>
        static TexturedRect fastLogContainer;
        /// <summary>
        /// The open detail overlay, if any.
        /// </summary>
        static Element fullDescription;
        static float fadeTimeout;

        /// <summary>
        /// Must be called before Report or ShowConsole. It allocates both buffers and discards any
        /// earlier contents.
        /// </summary>
        public static void Init()
            {
            reports = new Report[reportBufferLength];
            logLines = new LogLine[reportBufferLength];
            }
        }
    }
