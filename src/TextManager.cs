/*
 * Loads the fonts named in each content folder's fonts.txt and builds SFML Text objects, with
 * helpers for alignment, measuring, wrapping and hit-testing. Fonts sit in one array reached
 * through a name-to-index dictionary. GetFont looks them up by the name of a Fonts enum value, so
 * that name must match a fonts.txt key. A later content folder replaces a font with the same key
 * in place, so the key keeps its index.
 */
using System;
using System.Collections.Generic;
using SFML.System;
using SFML.Graphics;

namespace privalia
{
    public static class TextManager
    {
        private static Dictionary<string, int> fontDictionary;
        private static Font[] fontArray;

        public static Font GetFont(Fonts fontName)
        {
            int fontIndex = Helpers.GetDictionaryIndex(fontName.ToString(), fontDictionary);
            // An unknown name gives null, which then goes into any Text built from it.
            if (fontIndex < 0)
                return null;
            return fontArray[fontIndex];
        }

        public static void LoadFonts(string[] contentFolders)
        {
            LoadFonts(contentFolders, out fontDictionary, out fontArray);
        }

        /// <summary>
        /// Example: if the first folder and a later one both list key Default, the first load takes
        /// index 0 and the later font overwrites assets[0], so the key keeps its index. A font that
        /// fails to load is logged and skipped, which leaves any earlier font for that key in
        /// place.
        /// </summary>
        static void LoadFonts(string[] contentFolders, out Dictionary<string, int> assetDictionary, out Font[] assetArray)
        {
            string contentFolder = "fonts";
            string dataFile = "fonts.txt";

            assetArray = null;
            assetDictionary = new Dictionary<string, int>();

            int index = 0;
            List<Font> assets = new List<Font>();

            for (int folderIndex = 0; folderIndex < contentFolders.Length; folderIndex++)
            {
                string filePath = Helpers.ContentPath(new string[] { contentFolders[folderIndex] }, dataFile);
                string fileData = Helpers.GetFileContents(filePath);
                // Folders for which GetKeyValues returns false are skipped.
                if (Helpers.GetKeyValues(fileData, out string[] keyList, out string[] valueList))
                {
                    for (int containerIndex = 0, loopLength = keyList.Length; containerIndex < loopLength; containerIndex++)
                    {
                        Font asset;
                        string assetPath = Helpers.GetAssetPath(valueList[containerIndex], new string[] { contentFolders[folderIndex], contentFolder });
                        try
                        {
                            asset = new Font(assetPath);
                        }
                        catch
                        {
                            Helpers.WriteLog(string.Format("*** DrawManager: failed to load font: {0}  Key: {1} Value: {2}", assetPath, keyList[containerIndex], valueList[containerIndex]));
                            continue;
                        }

                        int assetIndex = Helpers.GetDictionaryIndex(keyList[containerIndex], assetDictionary);
                        if (assetIndex >= 0)
                        {
                            assets[assetIndex] = asset;
                        }
                        else
                        {
                            assets.Add(asset);
                            assetDictionary.Add(keyList[containerIndex], index);
                            index++;

                            Helpers.WriteLog(string.Format("Font: loaded {0}", assetPath));
                        }
                    }
                }
            }

            assetArray = assets.ToArray();
        }

        public static Text Make(string displayString, Fonts fontname, int size, Vector2f position, TextAlign alignment)
        {
            Text _text = new Text(displayString, GetFont(fontname), (uint)size);
            _text.Position = position;
            _text.Origin = GetAlignment(alignment, _text);
            return _text;
        }

        
        /// <summary>
        /// Returns an origin offset for the chosen anchor, cut to whole pixels. Vertical centring
        /// adds the bounds' Top offset. Example: width 101, height 20 and top 6 with centerCenter
        /// give (50.5, 16), returned as (50, 16). An unmatched value leaves (0, 0).
        /// </summary>
        public static Vector2f GetAlignment(TextAlign textAlign, Text text)
        {
            float top = text.GetLocalBounds().Top;
            float width = text.GetLocalBounds().Width;
            float height = text.GetLocalBounds().Height;
            Vector2f offset = new Vector2f(0, 0);

            if (textAlign == TextAlign.leftTop) { offset = new Vector2f(0, 0); }
            else if (textAlign == TextAlign.leftCenter) { offset = new Vector2f(0, height / 2 + top); }
            else if (textAlign == TextAlign.leftBottom) { offset = new Vector2f(0, height); }

            else if (textAlign == TextAlign.centerTop) { offset = new Vector2f(width / 2, 0); }
            else if (textAlign == TextAlign.centerCenter) { offset = new Vector2f(width / 2, height / 2 + top); }
            else if (textAlign == TextAlign.centerBottom) { offset = new Vector2f(width / 2, height); }

            else if (textAlign == TextAlign.rightTop) { offset = new Vector2f(width, 0); }
            else if (textAlign == TextAlign.rightCenter) { offset = new Vector2f(width, height / 2 + top); }
            else if (textAlign == TextAlign.rightBottom) { offset = new Vector2f(width, height); }

            return new Vector2f((int)offset.X, (int)offset.Y);
        }


        /// <summary>
        /// Builds a throwaway Text on each call, and StringWrap calls this once per word.
        /// </summary>
        public static float GetStringWidth(string text, Fonts fontname, float fontSize)
        {
            Text textObj = new Text(text, GetFont(fontname), (uint)fontSize);
            return textObj.GetGlobalBounds().Width;
        }

        public static float GetStringHeight(string text, Fonts fontname, float fontSize)
        {
            Text textObj = new Text(text, GetFont(fontname), (uint)fontSize);
            return textObj.GetGlobalBounds().Height;
        }

        public static string StringWrap(string text, int _width, Fonts fontname, float fontsize)
        {
            Text textObj = new Text(text, GetFont(fontname), (uint)fontsize);
            return StringWrap(textObj, _width, fontname);
        }

        /// <summary>
        /// Wraps each newline-separated paragraph by adding up the width of each word plus a space
        /// and breaking before the word whose total reaches _width. With _width 100 and words
        /// measuring 40 each, the first two fit (80) and the third makes 120, so a newline is added
        /// and the total restarts at 40. A first word wider than _width gets a newline before it.
        /// Runs of spaces collapse to one, and the last line of each paragraph keeps a trailing
        /// space.
        /// </summary>
        public static string StringWrap(Text rawtext, int _width, Fonts fontname)
        {
            string rawString = rawtext.DisplayedString;
            // Widths use this Text's character size but the font from fontname, not the Text's own
            // font.
            float size = rawtext.CharacterSize;
            if (rawString == null) { return null; }
            string[] splittedStrings = rawString.Split(new char[] { '\n' });
            string finalString = string.Empty;

            for (int splittedIndex = 0; splittedIndex < splittedStrings.Length; splittedIndex++)
            {
                Vector2f currentLineWidth = new Vector2f(0, 0);
                string[] brokenStrings = splittedStrings[splittedIndex].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                for (int strIndex = 0; strIndex < brokenStrings.Length; strIndex++)
                {
                    currentLineWidth.X += GetStringWidth(brokenStrings[strIndex] + " ", fontname, size);

                    if (currentLineWidth.X < _width)
                    {
                        finalString += brokenStrings[strIndex] + " ";
                    }
                    else
                    {
                        finalString = finalString.TrimEnd(new char[] { ' ' }) + "\n";
                        currentLineWidth = new Vector2f(0, 0);
                        currentLineWidth.X += GetStringWidth(brokenStrings[strIndex] + " ", fontname, size);

                        finalString += brokenStrings[strIndex] + " ";
                    }
                }

                if (splittedIndex < splittedStrings.Length - 1) { finalString += "\n"; }
            }

            return finalString;
        }


        public static int GetCharacterPosition(string str, Vector2f pos, Vector2f target, Fonts fontname, float fontsize)
        {
            Text text = new Text(str, GetFont(fontname), (uint)fontsize);
            return GetCharacterPosition(text, pos, target);
        }

        /// <summary>
        /// Picks the caret index whose position is nearest to targetPos, by squared distance on
        /// whole-pixel coordinates. Ties keep the earlier index, and an empty string gives -1.
        /// </summary>
        public static int GetCharacterPosition(Text text, Vector2f strPos, Vector2f targetPos)
        {
            string str = text.DisplayedString;
            if (string.IsNullOrEmpty(str)) { return -1; }
            float closestDistance = int.MaxValue;
            int index = -1;
            // The index may equal the length: the place after the last character.
            for (int i = 0; i <= str.Length; i++)
            {
                // FindCharacterPos includes the Text's own Position, which callers leave at zero,
                // so strPos is added to get screen space.
                Vector2f charPos = text.FindCharacterPos((uint)i) + strPos;
                float distance = Helpers.GetDistanceSquared((int)targetPos.X, (int)targetPos.Y, (int)charPos.X, (int)charPos.Y);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    index = i;
                }
            }
            return index;

        }
    }
}
