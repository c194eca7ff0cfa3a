/*
 * Builds a transparent minimap texture for the current map by stamping one small block image for
 * each occupied cell of MapData's three-dimensional grid. GetMinimap sizes the target from the
 * grid dimensions and clears it. It then draws an obstacle backdrop if the map has one, and walks
 * depth, row and column. Each cell value is mapped to a block kind by GetBlockType, and its image
 * comes from GetBlockTexture, which loads it from Resources once and caches it. Each deeper layer
 * is shifted right and up by floorPadding pixels, so the layers form a staggered stack, and Apply
 * runs once after all pixel writes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenletia.Support;
using UnityEngine;
using System.IO;

public class StageMinimapCreator {

	/// <summary>
	/// Pixel size of one cell; the target's width and height are multiples of these plus the
	/// per-layer shift.
	/// </summary>
	private const Int32 blockWidth = 17;
	private const Int32 blockHeight = 21;
	/// <summary>
	/// Pixel shift per depth layer, applied to both x and y.
	/// </summary>
	private const Int32 floorPadding = 3;

	/// <summary>
	/// NONE marks a cell that is skipped when drawing; every other kind has a file name in
	/// blockFilename.
	/// </summary>
	private enum MINIMAP_BLOCK_TYPE
	{
		NONE=0,
		BASIC=1,
		BLINK=2,
		DISTURB=3,
		KEY=4,
		LOCK=5,
		NUMBER=6,
		QUESTION=7,
		OBSTACLE=8,
		BOMB=9, 
		DESTINY=10,
		MOLE=11,
		OBSTACLE_2=12,
		HAMMER=13,
		SHUFFLE=14,
		GEAR=15
	}

	private Dictionary<MINIMAP_BLOCK_TYPE, String> blockFilename;
	/// <summary>
	/// Filled lazily by GetBlockTexture and kept for the object's lifetime, including null results
	/// from failed loads.
	/// </summary>
	private Dictionary<MINIMAP_BLOCK_TYPE, Texture2D> blockTextures;

	public StageMinimapCreator()
	{
		blockFilename = new Dictionary<MINIMAP_BLOCK_TYPE, String>();
		blockFilename.Add(MINIMAP_BLOCK_TYPE.BASIC, "block_basic");
		blockFilename.Add(MINIMAP_BLOCK_TYPE.BLINK, "block_blink");
		blockFilename.Add(MINIMAP_BLOCK_TYPE.DISTURB, "block_disturb");
		blockFilename.Add(MINIMAP_BLOCK_TYPE.KEY, "block_key");
		blockFilename.Add(MINIMAP_BLOCK_TYPE.LOCK, "block_lock");
		blockFilename.Add(MINIMAP_BLOCK_TYPE.NUMBER, "block_number");
		blockFilename.Add(MINIMAP_BLOCK_TYPE.QUESTION, "block_question");
		blockFilename.Add(MINIMAP_BLOCK_TYPE.OBSTACLE, "side_box");
		blockFilename.Add(MINIMAP_BLOCK_TYPE.OBSTACLE_2, "side_box_2");
		blockFilename.Add(MINIMAP_BLOCK_TYPE.BOMB, "block_bomb");
		blockFilename.Add(MINIMAP_BLOCK_TYPE.DESTINY, "block_machine_01");
		blockFilename.Add(MINIMAP_BLOCK_TYPE.MOLE, "block_mole");
		blockFilename.Add(MINIMAP_BLOCK_TYPE.HAMMER, "block_hammer");
		blockFilename.Add(MINIMAP_BLOCK_TYPE.SHUFFLE, "block_shuffle");
		blockFilename.Add(MINIMAP_BLOCK_TYPE.GEAR, "block_wheel");
		blockTextures = new Dictionary<MINIMAP_BLOCK_TYPE, Texture2D>();
	}

	/// <summary>
	/// Returns null when MapData has no instance; otherwise every call allocates a new texture.
	/// </summary>
	public Texture2D GetMinimap(Int32 stage)
	{
		if (MapData.instance == null)
		{
			return null;
		}

		Int32[, ,] M = MapData.instance.GetMap();
		Boolean obstacle = MapData.instance.GetObstacle();
		// E.g. 10 columns and 2 depths give 17*10 + 3*1 = 173 pixels.
		Int32 width = blockWidth * MapData.instance.NUM_COL + floorPadding * (MapData.instance.NUM_DEPTH -1);
		Int32 height = blockHeight * MapData.instance.NUM_ROW + floorPadding * (MapData.instance.NUM_DEPTH -1);

		Texture2D target = new Texture2D(width,height,TextureFormat.ARGB32,false);
		ClearTexture(width, height, target);

		// 장애물
		if (obstacle)
		{
			if (MapData.instance.IsExpandMap())
			{
				CopyTexture(7, 10,193, 263,GetBlockTexture(MINIMAP_BLOCK_TYPE.OBSTACLE_2),target);
			} else
			{
				CopyTexture(7, 10, 176, 240, GetBlockTexture(MINIMAP_BLOCK_TYPE.OBSTACLE), target);
			}
		}

		for (Int32 depth = 0; depth < MapData.instance.NUM_DEPTH; ++depth)
		{
			for (Int32 line = 0; line < MapData.instance.NUM_ROW; ++line)
			{
				// Unity textures start at the bottom, so row 0 is placed at the top. E.g. with 12
				// rows, row 0 on depth 0 gives y = 11*21 + 0 + 5 = 236.
				Int32 y = (MapData.instance.NUM_ROW -  line - 1) * blockHeight + floorPadding * depth + 5;

				for (Int32 pos = 0; pos < MapData.instance.NUM_COL; ++pos)
				{
					// The grid is indexed [depth, row, column].
					Int32 item = M[depth,line,pos];

					MINIMAP_BLOCK_TYPE blockType = GetBlockType(item);

					// Skipped cells stay transparent or keep the obstacle pixels.
					if (blockType == MINIMAP_BLOCK_TYPE.NONE)
						continue;

					// E.g. column 3 on depth 1 gives 3*17 + 3 + 2 = 56, which CopyTexture draws at
					// 54.
					Int32 x = pos * blockWidth + floorPadding * depth + 2;

					Texture2D block = GetBlockTexture(blockType);

					// A null texture comes from a failed Resources load, and the cell is then left
					// empty.
					if (block != null)
					{
						CopyTexture(x,y,blockWidth,blockHeight,block,target);
					}
				}
			}
		}
		// Uploads the pixels written by SetPixels and SetPixels32; without it the returned texture
		// would not show them.
		target.Apply();
		return target;
	}
		
	/// <summary>
	/// Checks the cache first, then the file-name table; kinds with no file name return null and
	/// are not cached.
	/// </summary>
	private Texture2D GetBlockTexture(MINIMAP_BLOCK_TYPE type)
	{
		if (blockTextures.ContainsKey(type))
		{
			return blockTextures[type];
		}
		else
		{
			if (blockFilename.ContainsKey(type))
			{
				Texture2D blockTex =  Resources.Load<Texture2D>(Path.Combine("BlockImages", blockFilename[type]));
				blockTextures.Add(type, blockTex);
				return blockTex;
			} 
		}

		return null;
	}

	/// <summary>
	/// Every value from 1 to 999 is BASIC; other values must match a case exactly, and zero,
	/// negatives and unlisted values give NONE.
	/// </summary>
	private MINIMAP_BLOCK_TYPE GetBlockType(Int32 block)
	{
		if (block > 0 &&  block < 1000)
			return MINIMAP_BLOCK_TYPE.BASIC;

		switch (block)
		{
			case 9001:
				return MINIMAP_BLOCK_TYPE.DISTURB;
			case 4901:
			case 4902:
			case 4903:
				return MINIMAP_BLOCK_TYPE.BOMB;
			case 5001:
			case 5002:
			case 5003:
				return MINIMAP_BLOCK_TYPE.KEY;
			case 5101:
			case 5102:
			case 5103:
				return MINIMAP_BLOCK_TYPE.LOCK;
			case 1001:
				return MINIMAP_BLOCK_TYPE.QUESTION;
			case 5301:
			case 5302:
			case 5303:
			case 5304:
			case 5305:
			case 5306:
			case 5307:
			case 5308:
			case 5309:
				return MINIMAP_BLOCK_TYPE.NUMBER;
			case 5401:
			case 5402:
				return MINIMAP_BLOCK_TYPE.DESTINY;
			case 5800:
				return MINIMAP_BLOCK_TYPE.MOLE;
			case 6000:
				return MINIMAP_BLOCK_TYPE.HAMMER;
			case 6100:
				return MINIMAP_BLOCK_TYPE.SHUFFLE;
			case 6301:
			case 6302:
			case 6303:
			case 6304:
				return MINIMAP_BLOCK_TYPE.GEAR;
			case 2001:
				return MINIMAP_BLOCK_TYPE.BLINK;
		}

		return MINIMAP_BLOCK_TYPE.NONE;
	}

	/// <summary>
	/// Fills every pixel with transparent black; the array length must equal the texture's pixel
	/// count for SetPixels32. No Apply here, since GetMinimap applies once at the end.
	/// </summary>
	private void ClearTexture(Int32 width, Int32 height, Texture2D src)
	{
		Int32 size = width * height;
		Color32[] colors = new Color32[size ];
		for (Int32 var = 0; var < size; ++var)
		{
			colors[var] = Color.clear;
		}

		src.SetPixels32(colors);
	}

	private void CopyTexture(Int32 x, Int32 y, Int32 width, Int32 height, Texture2D src, Texture2D dst)
	{
		// Reads the lower-left width×height region of mip 0, so the source texture must be
		// readable and at least that large.
		Color[] colors = src.GetPixels(0, 0, width, height, 0); // 복사해 올 픽셀값들

		// The -2/-5 shift offsets the +2/+5 margins added by the caller.
		dst.SetPixels(x-2,y-5,width,height, colors, 0);
	}
}
