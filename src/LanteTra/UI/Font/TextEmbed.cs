/*
 * Holds one inline embed: its name, position, width and final callback.
 */
namespace LanteTra.UI.Font
{
    using System;
    using UnityEngine;

    public class TextEmbed
    {
        public string name;
        public Vector2 position;
        public Action<TextEmbed> finalProcessing;
        public Unit width;
    }
}
