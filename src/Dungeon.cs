/*
 * Builds and renders the 3D dungeon view with immediate-mode OpenGL calls through OpenTK. The
 * constructor uploads the sheet01 texture, generates the tile grid and places the camera over the
 * grid's middle, and UpdateInput moves the camera. Each Draw3D call gathers interleaved vertex
 * data from every tile and every entity of Globals.universescape into one float array. It then
 * points the client-side vertex and texture arrays at that data, sets the camera transform and
 * draws everything as quads in one call.
 */
using OpenTK;
using OpenTK.Graphics;
using SFML.Graphics;
using SFML.System;
using System.Runtime.InteropServices;

namespace privalia
{
	public class Dungeon
	{
		Camera camera;
		int texture;
		TerrainTile[,] tiles;

		public TerrainTile[,] GetTiles { get { return tiles; } }

		public Dungeon()
		{
			texture = 0;
			// glTexImage2D copies the pixels during the call, so the image can be disposed when
			// this block ends.
			using (var image = new Image("base/textures/sheet01.tga"))
			{
			GL.GenTextures(1, out texture);
			GL.BindTexture(TextureTarget.Texture2D, texture);

			// Level 0 only: the filters below use no mipmaps, and OpenTK's Glu entry points resolve
			// to GL stubs under Mesa, so Glu.Build2DMipmap uploads nothing there.
			GL.TexImage2D(TextureTarget.Texture2D, 0,
				PixelInternalFormat.Rgba,
				(int)image.Size.X,
				(int)image.Size.Y,
				0,
				PixelFormat.Rgba,
				PixelType.UnsignedByte,
				image.Pixels);
			GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)(TextureMagFilter.Linear));
			GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)(TextureMinFilter.Linear));
			}
			tiles = new MapGenerator().GenerateDungeon();
			camera = new Camera();
			// Integer division and then negation put the camera at minus half the grid's extent.
			// For example, a 65-column grid gives 32 * -TILESIZE on X.
			camera.SetPosition(tiles.GetLength(0) / 2 * -Globals.TILESIZE, tiles.GetLength(1) / 2 * -Globals.TILESIZE, camera.Position.Z);
		}

		public void UpdateInput(int elapsedTime)
		{
			camera.Update(elapsedTime);
		}

		private void PackVertexInfo(float[] cube)
		{
			//positions
			GL.EnableClientState(EnableCap.VertexArray);
			//texture UV
			GL.EnableClientState(EnableCap.TextureCoordArray);
			// A stride of 20 bytes is five floats per vertex: three position floats at element 0
			// and two UV floats starting at element 3.
			int _infoStride = 20;
			GL.VertexPointer(3, VertexPointerType.Float, _infoStride, Marshal.UnsafeAddrOfPinnedArrayElement(cube, 0));
			GL.TexCoordPointer(2, TexCoordPointerType.Float, _infoStride, Marshal.UnsafeAddrOfPinnedArrayElement(cube, 3));

			GL.DisableClientState(EnableCap.NormalArray);
			GL.DisableClientState(EnableCap.ColorArray);
		}
        
		public void Draw3D(int elapsedTime)
		{
			int chunkCount = 0; //needed to pack vertex arrays
			System.Collections.Generic.List<float> vertexArray = new System.Collections.Generic.List<float>();

			for (int i = 0; i < tiles.GetLength(0); i++)
				for (int j = 0; j < tiles.GetLength(1); j++)
				{
					// Each true result counts as one quad. DrawArrays reads chunkCount * 4
					// vertices, so every such call must append exactly four vertices of five
					// floats each.
					if (tiles[i, j].Draw3D(vertexArray))
						++chunkCount;
				}
			
			//draw entities
			for (int i = 0; i < Globals.universescape.GetEntities.Count; i++)
			{
				if (Globals.universescape.GetEntities[i].Draw3D(vertexArray))
					++chunkCount;
			}

			// The array is pinned, so the pointers taken from it stay valid until DrawArrays reads it.
			float[] cube = vertexArray.ToArray();
			GCHandle pinnedCube = GCHandle.Alloc(cube, GCHandleType.Pinned);
			PackVertexInfo(cube);
			GL.Clear(ClearBufferMask.DepthBufferBit);
			GL.MatrixMode(MatrixMode.Modelview);
			GL.LoadIdentity();
			GL.Rotate(camera.Angle.X - 90f, 1f, 0f, 0f);
			GL.Rotate(camera.Angle.Y, 0f, 1f, 0f);
			GL.Rotate(camera.Angle.Z, 0f, 0f, 1f);
			GL.Translate(camera.Position.X, camera.Position.Y, camera.Position.Z);
			GL.BindTexture(TextureTarget.Texture2D, texture);
			chunkCount *= 4; //4 vertices per quad
			GL.DrawArrays(BeginMode.Quads, 0, chunkCount);
			pinnedCube.Free();
		}
	}
}
