/*
 * Loads sprite textures and serves them to the rest of the game. LoadAssets reads a textures.txt
 * from each content folder in turn, loads every listed image, and records named sub-rectangles
 * (sprites) of those images. Later folders replace images and sprites that share a path or name.
 * The resulting static arrays and name-to-index dictionaries back every lookup, so LoadAssets must
 * run before any other member that reads them. The SFML helpers build sprites and rectangles from
 * sprite names. The OpenTK helpers set up a perspective projection, pick texture coordinates by
 * facing, and convert between window pixels and 3D positions.
 */
using SFML.Graphics;
using SFML.System;
using System;
using System.Collections.Generic;
using System.Linq;

using OpenTK;
using OpenTK.Graphics;
using OpenTK.Platform;

namespace privalia
{
    public static class DrawManager
    {
        private const string TEXTUREFOLDER = "textures";
        private const string TEXTUREFILE = "textures.txt";
        /// <summary>
        /// Maps each sprite key from textures.txt to its position in spriteArray.
        /// </summary>
        private static Dictionary<string, int> spriteDictionary;
        /// <summary>
        /// Maps each image path from textures.txt to its position in imageArray; the index stored
        /// in SpriteData.ImageIndex points into the same array.
        /// </summary>
        private static Dictionary<string, int> imageDictionary;
        private static Texture[] imageArray;
        private static SpriteData[] spriteArray;

        public static void LoadAssets(string[] contentFolders)
        {
            // Replaces all four static tables at once, so calling it again discards everything
            // loaded before.
            LoadImages(contentFolders, out imageDictionary, out spriteDictionary, out imageArray, out spriteArray);
        }

        // contentFolders tells us where to look... mods can override content
        private static void LoadImages(string[] contentFolders, out Dictionary<string, int> assetDictionary, out Dictionary<string, int> spriteDictionary, out Texture[] assetArray, out SpriteData[] spriteArray)
        {
            spriteArray = null;
            assetArray = null;
            spriteDictionary = new Dictionary<string, int>();
            assetDictionary = new Dictionary<string, int>();
            int imageCount = 0;

            List<SpriteData> tmpSpriteData = new List<SpriteData>();
            List<Texture> tmpAssets = new List<Texture>();

            // Folders are processed in the given order, and an image path or sprite name that an
            // earlier folder already loaded is overwritten in place. This is what lets a later
            // folder override content.
            for (int m = 0; m < contentFolders.Length; m++)
            {
                // grab data from all sprites textures.txt files
                string fileName = Helpers.ContentPath(new string[] { contentFolders[m] }, TEXTUREFILE);

                // open textures.txt to get a list of sprite info
                string bundle = Helpers.GetFileContents(fileName);
                // break bundle into data chunks
                string[] raw_key, raw_value;
                // A folder whose textures.txt cannot be split into keys and values is logged and
                // skipped, and the remaining folders still load.
                if (!Helpers.GetKeyValues(bundle, out raw_key, out raw_value))
                {
                    Helpers.WriteLog("*** DrawManager: couldn't load " + fileName);
                    continue;
                }
                // for each line parse key string into path name, image coords, deltas if they exist
                for (int i = 0; i < raw_key.Length; i++)
                {
                    string path; int x, y, width, height;

                    // Each value must be an image path followed by four integers x y width height.
                    // For example, "my path 0 32 16 16" yields path "my path", x = 0, y = 32,
                    // width = 16, height = 16.
                    if (!ParseImageData(raw_value[i], out path, out x, out y, out width, out height))
                    {
                        Helpers.WriteLog(string.Format("*** DrawManager: bad sprite info. File: {0}/{1}  Key: {2} Value: {3}", TEXTUREFOLDER, TEXTUREFILE, raw_key[i], raw_value[i]));
                        continue;
                    }

                    // load image to get image height and width
                    Texture image;
                    // The path is resolved inside the current folder's textures subfolder, and
                    // ".tga" is always appended, so textures.txt paths carry no extension.
                    string imageFilename = Helpers.GetAssetPath(path, new string[] { contentFolders[m], TEXTUREFOLDER }) + ".tga";
                    try
                    {
                        image = new Texture(imageFilename);
                        image.Smooth = true;
                    }
                    catch
                    {
                        Helpers.WriteLog(string.Format("*** DrawManager: Failed to load image file: {0}  Key: {1} Value: {2}", imageFilename, raw_key[i],raw_value[i]));
                        // No new sprite entry is added for this key here, so a sprite of the same
                        // name from an earlier folder keeps pointing at the earlier image.
                        continue;   // if an image failed to load, entry exists but will be skipped once we need it
                    }
                    // A non-negative index means an earlier folder already loaded this path. The
                    // new image replaces it at the same slot, so every existing ImageIndex stays
                    // valid.
                    int index = Helpers.GetDictionaryIndex(path, assetDictionary);
                    if (index >= 0)
                    {
                        tmpAssets[index] = image;
                        tmpSpriteData = AddSpriteData(tmpSpriteData, assetDictionary, path, raw_key[i], x, y, width, height);
                    }
                    else
                    {
                        tmpAssets.Add(image);
                        Helpers.WriteLog(string.Format("Texture: loaded {0}", imageFilename));
                        // imageCount always equals the list position of the image just added, so
                        // the dictionary index and the array slot agree.
                        assetDictionary.Add(path, imageCount); // record the index of the image in our array
                        tmpSpriteData = AddSpriteData(tmpSpriteData, assetDictionary, path, raw_key[i], x, y, width, height);
                        imageCount++;
                    }
                }
            }

            // passed all textures.txt files, all images loaded, make final versions of sprite array and image array
            spriteArray = tmpSpriteData.ToArray();
            assetArray = tmpAssets.ToArray();

            // The dictionary is filled only after the list is final, so each stored index is the
            // sprite's array position. AddSpriteData has already merged names that differ only in
            // case, so this Add does not meet a duplicate key from that source.
            for (int q = 0; q < spriteArray.Length; q++)
            {
                spriteDictionary.Add(spriteArray[q].Name, q);
            }

            // assign OpenGL texcoords
            for (int i = 0; i < spriteArray.Length; i++)
            {
                float imageWidth = 0;
                float imageHeight = 0;
                // An ImageIndex outside the image array is reported, and the sizes are left at
                // zero. SetOGLData's float divisions then give infinity or NaN instead of
                // throwing.
                try
                {
                    imageWidth = assetArray[spriteArray[i].ImageIndex].Size.X;
                    imageHeight = assetArray[spriteArray[i].ImageIndex].Size.Y;
                }
                catch
                {
                    string s = string.Format("Asset error: Sprite cannot find texture.\n\nSprite:\n{0}",
                            spriteArray[i].Name);
                    Helpers.ErrorReport(s);
                }

                spriteArray[i].SetOGLData(imageWidth, imageHeight);
            }
        }

        /// <summary>
        /// Adds the sprite, or replaces one whose name matches case-insensitively. It returns the
        /// same list unchanged when the image path has no entry in the dictionary. The stored
        /// ImageIndex comes from the dictionary, not from the caller.
        /// </summary>
        private static List<SpriteData> AddSpriteData(List<SpriteData> tmpSpriteData, Dictionary<string, int> dictionary, string imageName, string keyName, int x, int y, int width, int height)
        {
            int index = Helpers.GetDictionaryIndex(imageName, dictionary);
            if (index < 0) return tmpSpriteData;
            int spriteIndex = tmpSpriteData.FindIndex(sprite => sprite.Name.Equals(keyName, StringComparison.InvariantCultureIgnoreCase));
            SpriteData spriteData = new SpriteData(keyName, index, x, y, width, height);
            if (spriteIndex >= 0)
                tmpSpriteData[spriteIndex] = spriteData;
            else
                tmpSpriteData.Add(spriteData);
            return tmpSpriteData;
        }

        private static bool ParseImageData(string rawValue, out string path, out int x, out int y, out int width, out int height)
        {
            path = null;
            x = y = width = height = 0;
            // Spaces and tabs both separate tokens, and runs of them count as one, so columns may
            // be aligned freely.
            string[] args = rawValue.Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
            // At least five tokens are required: one or more for the path, plus the four numbers.
            if (args.Length < 5)
                return false;
            try
            {
                // The numbers are read from the end backwards, which lets the path itself contain
                // spaces. Any non-integer token rejects the whole line.
                height = Convert.ToInt32(args[args.Length - 1]);
                width = Convert.ToInt32(args[args.Length - 2]);
                y = Convert.ToInt32(args[args.Length - 3]);
                x = Convert.ToInt32(args[args.Length - 4]);
            }
            catch { return false; }

            // rebuild src, provided there was at least X data + one token of src
            for (int i = 0; i < 4; i++)
            {
                rawValue = rawValue.TrimEnd(' ', '\t');
                int index = rawValue.LastIndexOfAny(new char[] { ' ', '\t' });
                rawValue = rawValue.Remove(index);
            }
            path = rawValue.TrimEnd(' ', '\t');

            return true;
        }

        /// <summary>
        /// Draws onto the main SFML window held by the screen manager.
        /// </summary>
        public static void Draw(Drawable item)
        {
            Globals.screenManager.App.Draw(item);
        }

        /// <summary>
        /// Returns null for an unknown sprite name. Otherwise the rectangle shows the sprite's
        /// region of its image stretched to the requested size.
        /// </summary>
        public static RectangleShape MakeRectangle(string spritename, SFML.System.Vector2f size)
        {
            SpriteData data = GetSpriteData(spritename);
            if (data == null) return null;
            RectangleShape rect = new RectangleShape(size);
            rect.Texture = imageArray[data.ImageIndex];
            rect.TextureRect = new IntRect(data.StartX, data.StartY, data.Width, data.Height);
            return rect;
        }

        public static RectangleShape MakeCenteredRectangle(int width, int height, Color color)
        {
            // Requires a sprite named "blank" to be loaded, since MakeRectangle returns null
            // without it.
            RectangleShape rect = MakeRectangle("blank", new Vector2f(width, height));
            rect.Position = new Vector2f(Globals.optionsData.videoWidth / 2, Globals.optionsData.videoHeight / 2);
            // With the origin at the shape's centre, placing it at half the video size centres it
            // on screen. Integer division here means an odd width of 101 gives an origin of 50.
            rect.Origin = new Vector2f(width / 2, height / 2);
            rect.FillColor = color;          
            return rect;
        }

        public static RectangleShape MakeFullscreenRectangle()
        {
            // Covers the configured video size using the "blank" sprite.
            return MakeRectangle("blank", new Vector2f(Globals.optionsData.videoWidth, Globals.optionsData.videoHeight));
        }

        public static Sprite MakeSprite(string spriteName)
        {
            SpriteData data = GetSpriteData(spriteName);
            if (data == null) return null;
            return new Sprite(imageArray[data.ImageIndex], new IntRect(data.StartX, data.StartY, data.Width, data.Height));
        }

        /// <summary>
        /// Logs an error and returns null when the name is not in spriteDictionary; callers must
        /// check for null.
        /// </summary>
        public static SpriteData GetSpriteData(string spriteName)
        {
            int index = Helpers.GetDictionaryIndex(spriteName, spriteDictionary);

            if (index < 0)
            {
                Helpers.WriteLogError(string.Format("cannot retrieve sprite data: {0}", spriteName));
                return null;
            }
            return spriteArray[index];
        }

        /// <summary>
        /// Looks up an image by the path used in textures.txt, not by sprite name, and returns null
        /// silently when the path is absent.
        /// </summary>
        public static Texture GetImage(string imageName)
        {
            int index = Helpers.GetDictionaryIndex(imageName, imageDictionary);
            if (index < 0)
                return null;
            return imageArray[index];
        }

        public static string[] GetSpriteNames
        {
            get
            {
                // Builds a new sorted copy on every read, using the default string comparer.
                List<string> spriteNames = new List<string>();
                // Returns sprite names, sorted.
                for (int i = 0; i < spriteArray.Length; i++)
                {
                    spriteNames.Add(spriteArray[i].Name);
                }
                spriteNames.Sort();
                return spriteNames.ToArray();
            }
        }

        public static IntRect GetSpriteTextureRect(string spriteName)
        {
            SpriteData s = GetSpriteData(spriteName);
            // A missing sprite is logged here as well as by GetSpriteData, and an all-zero
            // rectangle is returned in its place.
            if (s == null) // couldn't find it...
            {
                Helpers.WriteLog(string.Format("Sprite not found: {0}", spriteName));
                return new IntRect(0, 0, 0, 0);
            }
            return new IntRect(s.StartX, s.StartY, s.Width, s.Height);
        }

        public static void DrawFill(Color color, float transition)
        {
            // Covers the window's current size rather than the configured video size.
            RectangleShape r = new RectangleShape(new Vector2f(Globals.screenManager.App.Size.X, Globals.screenManager.App.Size.Y));
            r.FillColor = color;
            DrawManager.Draw(r);
        }

        public static void BindTexture(int index)
        {
            if (index < 0) return;
            // Binds the SFML texture for the OpenGL calls that follow. A negative index is
            // ignored, but an index past the end of the array is not checked.
            Texture.Bind(imageArray[index]);
        }

        /// <summary>
        /// Must run after the SFML window exists, because the viewport and aspect ratio read its
        /// size.
        /// </summary>
        public static void Initialize3D()
        {

            OpenTK.Toolkit.Init();
            // OpenTK needs a GraphicsContext object before its GL calls can be issued. This one
            // wraps a zero handle rather than creating a new context.
            new GraphicsContext(new ContextHandle(IntPtr.Zero), null);

            // http://stackoverflow.com/questions/10702647/glclear-causing-parts-of-window-to-render-only-in-some-cases
            GL.Enable(EnableCap.Blend);
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
            GL.Enable(EnableCap.DepthTest);
            GL.DepthMask(true);
            GL.ClearDepth(1.0);

            GL.Disable(EnableCap.Lighting);
            GL.Viewport(0, 0, (int)Globals.screenManager.App.Size.X, (int)Globals.screenManager.App.Size.Y);
            GL.MatrixMode(MatrixMode.Projection);
            GL.LoadIdentity();
            float aspectRatio = ((float)Globals.screenManager.App.Size.X / (float)Globals.screenManager.App.Size.Y);
            // The horizontal extent is scaled by the aspect ratio so pixels stay square. For a
            // 1280x720 window the left and right planes are at about ±1.78. The near plane is at 1
            // and the far plane at 4096.
            GL.Frustum(-aspectRatio, aspectRatio, -1.0f, 1.0f, 1.0f, 4096.0f);

            GL.Enable(EnableCap.Texture2D);
        }

        public static void Start3D()
        {
        }

        /// <summary>
        /// Returns four (u, v) pairs, one per quad corner. Each facing is a cyclic shift of the
        /// west order (X1Y1, X2Y1, X2Y2, X1Y2): north starts at X1Y2, east at X2Y2 and south at
        /// X2Y1. Each shift turns the texture a quarter turn further on the same quad.
        /// </summary>
        public static float[] GetTexCoord(Cardinal direction, SpriteData sprite, int index)
        {
            switch(direction)
            {
                case Cardinal.north:
                    return new float[8] {sprite.oglX1,sprite.oglY2, sprite.oglX1,sprite.oglY1,   // ^
                    sprite.oglX2,sprite.oglY1, sprite.oglX2,sprite.oglY2};          // texture will be flipped upside down...
                case Cardinal.east:
                    return new float[8] {sprite.oglX2,sprite.oglY2, sprite.oglX1,sprite.oglY2,    // <
                    sprite.oglX1,sprite.oglY1,sprite.oglX2,sprite.oglY1};           
                case Cardinal.south:
                    return new float[8] {sprite.oglX2,sprite.oglY1, sprite.oglX2,sprite.oglY2,    // v
                    sprite.oglX1,sprite.oglY2,sprite.oglX1,sprite.oglY1};  
                default:            // West is correct, all others looks upside down or backwards
                    return new float[8] {sprite.oglX1,sprite.oglY1, sprite.oglX2,sprite.oglY1,    // >
                    sprite.oglX2,sprite.oglY2,sprite.oglX1,sprite.oglY2};
            }
        }

        public static Vector3f GetOGLPos(int mouseX, int mouseY)
        {
            int[] viewport = new int[4];
            double[] modelview = new double[16];
            double[] projection = new double[16];

            // get matrix and viewport:
            GL.GetDouble(GetPName.ModelviewMatrix, modelview);
            GL.GetDouble(GetPName.ProjectionMatrix, projection);
            GL.GetInteger(GetPName.Viewport, viewport);

            float winX = mouseX;
            // Window coordinates count from the top, OpenGL's from the bottom, so Y is flipped
            // using the viewport height.
            float winY = viewport[3] - mouseY;
            // Depth 0 maps to the near plane, so the returned point lies on the near plane under
            // the cursor.
            float winZ = 0;     // base level

            OpenTK.Vector3 pos;
            Glu.UnProject(new OpenTK.Vector3(winX, winY, winZ), modelview, projection, viewport, out pos);
            return new Vector3f(pos.X, pos.Y, pos.Z);
        }

        public static OpenTK.Vector4 UnProject(Vector2i mouse)
        {
            int[] viewport = new int[4];
            double[] modelview = new double[16];
            double[] projection = new double[16];
            GL.GetInteger(GetPName.Viewport, viewport);         // Viewport dimensions
            GL.GetDouble(GetPName.ModelviewMatrix, modelview);  // Modelview Matrix
            GL.GetDouble(GetPName.ProjectionMatrix, projection);// Projection Matrix

            OpenTK.Vector3 mouse3 = new OpenTK.Vector3(mouse.X, viewport[3] - mouse.Y, 0.0f);

            float zPos = mouse3.Z;
            // Reads the depth buffer under the cursor so the unprojected point lands on whatever
            // surface was drawn there. Where nothing was drawn, the cleared depth of 1.0 places it
            // on the far plane.
            GL.ReadPixels(mouse.X, viewport[3] - mouse.Y, 1, 1, OpenTK.Graphics.PixelFormat.DepthComponent, PixelType.Float, ref zPos);
            mouse3.Z = zPos;

            // Now un-project to find our actual 3D position.
            OpenTK.Vector3 ray;
            Glu.UnProject(mouse3, modelview, projection, viewport, out ray);

            // W is set to 0, so the result reads as a direction-style vector rather than a
            // homogeneous point.
            return new OpenTK.Vector4(ray.X, ray.Y, ray.Z, 0f);
        }

        public static void BeginView()
        {
            // Saves all server and client attribute state, plus both matrices below. EndView must
            // be called afterwards to pop them in matching order.
            GL.PushAttrib(AttribMask.AllAttribBits);
            GL.PushClientAttrib(ClientAttribMask.ClientAllAttribBits);

            GL.MatrixMode(MatrixMode.Projection);
            GL.PushMatrix();
            GL.LoadIdentity();
            // A fixed orthographic box 200 units wide and tall and 100 deep, centred on the
            // origin, independent of window size.
            GL.Ortho(-100, 100, -100, 100, -50, 50);

            GL.MatrixMode(MatrixMode.Modelview);
            GL.PushMatrix();
            GL.LoadIdentity();
            // The angle is TickCount / 100 degrees about the (1, 1, 1) axis, so the view turns 10
            // degrees per second of elapsed time.
            GL.Rotate(Environment.TickCount / 100f, 1f, 1f, 1f);
        }

        /// <summary>
        /// Undoes BeginView: pops the projection and modelview matrices, then the client and server
        /// attribute stacks.
        /// </summary>
        public static void EndView()
        {
            GL.MatrixMode(MatrixMode.Projection);
            GL.PopMatrix();
            GL.MatrixMode(MatrixMode.Modelview);
            GL.PopMatrix();

            GL.PopClientAttrib();
            GL.PopAttrib();
        }

        public static Vector2f GetScreenCoordinates(Vector3f ObjectCoordinate)
        {
            Vector4 ObjectPos = new Vector4(ObjectCoordinate.X, ObjectCoordinate.Y, ObjectCoordinate.Z, 1.0f);
            Matrix4 MODELVIEW = new Matrix4();
            Matrix4 PROJECTION = new Matrix4();
            Vector4 VIEWPORT = new Vector4();

            GL.GetFloat(GetPName.ModelviewMatrix, out MODELVIEW);
            GL.GetFloat(GetPName.ProjectionMatrix, out PROJECTION);
            GL.GetFloat(GetPName.Viewport, out VIEWPORT);

            // Object coordinates go to eye space through the modelview matrix, then to clip space
            // through the projection matrix.
            Vector4 EyePos = Vector4.Transform(ObjectPos, MODELVIEW);
            Vector4 ClipPos = Vector4.Transform(EyePos, PROJECTION);

            // The perspective divide by W gives normalized device coordinates from -1 to 1; a W of
            // zero makes these infinite or NaN.
            Vector3 ndc = new Vector3(ClipPos.X / ClipPos.W, ClipPos.Y / ClipPos.W, ClipPos.Z / ClipPos.W);

            // Maps NDC into the viewport. With a viewport of (0, 0, 800, 600), ndc.X = 0 gives x =
            // 400 and ndc.X = 1 gives x = 800. Y counts from the bottom of the window, the OpenGL
            // convention, not the top.
            Vector2f DeviceCoordinate = new Vector2f(((VIEWPORT.Z / 2.0f) * ndc.X) + (VIEWPORT.X + (VIEWPORT.Z / 2.0f)), ((VIEWPORT.W / 2.0f) * ndc.Y) + (VIEWPORT.Y + (VIEWPORT.W / 2.0f)));
            return DeviceCoordinate;
        }
    }

    /// <summary>
    /// Describes one named sprite: which loaded image it uses, its pixel rectangle in that image,
    /// and the matching 0–1 texture coordinates. Everything is set at construction except the
    /// texture coordinates, which stay zero until SetOGLData runs.
    /// </summary>
    public class SpriteData
    {
        int imageIndex;         // index of the image in the array of all images
        string name;            // Name being Sprite
        int startX, startY;     // top left corner of the sprite in the source file
        int width, height;      // might be useful later
        float OglX1, OglY1;     // opengl texture coordinates in source file
        float OglX2, OglY2;

        public int ImageIndex { get { return imageIndex; } }
        public string Name { get { return name; } }
        public int StartX { get { return startX; } }
        public int StartY { get { return startY; } }
        public int Width { get { return width; } }
        public int Height { get { return height; } }
        public float oglX1 { get { return OglX1; } }
        public float oglX2 { get { return OglX2; } }
        public float oglY1 { get { return OglY1; } }
        public float oglY2 { get { return OglY2; } }

        public SpriteData(string spriteName, int imgIndex, int x, int y, int Width, int Height)
        {
            name = spriteName;
            imageIndex = imgIndex;
            startX = x;
            startY = y;
            width = Width;
            height = Height;
        }

        /// <summary>
        /// Turns the pixel rectangle into texture coordinates. For startX 32 and width 16 in a
        /// 128-pixel-wide image, X1 = 0.25 and X2 = 0.375.
        /// </summary>
        public void SetOGLData(float imageWidth, float imageHeight)
        {
            OglX1 = startX / imageWidth;
            OglX2 = (startX + width) / imageWidth;
            OglY1 = startY / imageHeight;
            OglY2 = (startY + height) / imageHeight;
        }
    }
}
