/*
 * Enlarges a bitmap decoded by extract_bitmap into a Unity texture four or eight times its size.
 * Each pass turns every pixel into a 2x2 block, and edge-aware rules copy a neighbour's colour
 * into a corner, so diagonal edges stay sharp instead of blocky. The two methods repeat the same
 * pass two or three times, each pass reading the previous buffer. Width and height live in the
 * shared fields extract_bitmap_sizex and extract_bitmap_sizey, which are read right after
 * extract_bitmap returns and doubled in place after every pass. When a method returns, those
 * fields hold the final texture size.
 */
using UnityEngine;

public partial class MENURES : MonoBehaviour
{
	/// <summary>
	/// Runs two passes over source, then scaled2x, into scaled4x, and wraps the result in a
	/// texture. After this returns, extract_bitmap_sizex and extract_bitmap_sizey are four times
	/// the values they held after extract_bitmap, so callers that read them get the texture's size,
	/// not the source's.
	/// </summary>
	private Texture2D extract_bitmap_tex_4X(int offset, ref byte[] res, bool tex_clamp, bool gen_mipmaps)
	{
		Color32[] source = extract_bitmap(offset, ref res);
		// Both buffers are sized from the pre-scale field values. For a 3x2 source that gives 24
		// and 96 elements; the later doubling of the fields does not change their lengths.
		Color32[] scaled2x = new Color32[extract_bitmap_sizex * 2 * extract_bitmap_sizey * 2];
		Color32[] scaled4x = new Color32[extract_bitmap_sizex * 4 * extract_bitmap_sizey * 4];
		for (int y = 0; y < extract_bitmap_sizey; y++)
		{
			for (int x = 0; x < extract_bitmap_sizex; x++)
			{
				// Neighbour lookups wrap around the edges, so the image is treated as tiling. With
				// sizex 3 and x 0, left becomes 2; with x 2, right becomes 0. With sizex 1, left
				// and right both resolve to 0, the pixel itself.
				int left = x - 1;
				if (left < 0)
				{
					left = extract_bitmap_sizex - 1;
				}
				int right = x + 1;
				if (right == extract_bitmap_sizex)
				{
					right = 0;
				}
				int up = y - 1;
				if (up < 0)
				{
					up = extract_bitmap_sizey - 1;
				}
				int down = y + 1;
				if (down == extract_bitmap_sizey)
				{
					down = 0;
				}
				// The row stride is the current width, so (x, y) maps to x + y * width in a
				// row-major array.
				Color32 centerColor = source[x + y * extract_bitmap_sizex];
				Color32 upColor = source[x + up * extract_bitmap_sizex];
				Color32 rightColor = source[right + y * extract_bitmap_sizex];
				Color32 leftColor = source[left + y * extract_bitmap_sizex];
				Color32 downColor = source[x + down * extract_bitmap_sizex];
				// Output pixel (x, y) owns the 2x2 block whose top-left corner is at (2x, 2y) in
				// the doubled image.
				int topLeftX = x * 2;
				int topLeftY = y * 2;
				int topRightX = x * 2 + 1;
				int topRightY = y * 2;
				int bottomLeftX = x * 2;
				int bottomLeftY = y * 2 + 1;
				int bottomRightX = x * 2 + 1;
				int bottomRightY = y * 2 + 1;
				// The output row stride is 2 * extract_bitmap_sizex, because the fields are not
				// doubled until after this loop. For a 3x2 source, bottom-right of (2, 1) lands at
				// 5 + 6 * 3 = 23, the last of 24 elements. The block is first filled with the
				// centre colour, and the rules below may overwrite single corners.
				scaled2x[topLeftX + 2 * extract_bitmap_sizex * topLeftY] = centerColor;
				scaled2x[topRightX + 2 * extract_bitmap_sizex * topRightY] = centerColor;
				scaled2x[bottomLeftX + 2 * extract_bitmap_sizex * bottomLeftY] = centerColor;
				scaled2x[bottomRightX + 2 * extract_bitmap_sizex * bottomRightY] = centerColor;
				// Equality compares all four channels, alpha included. Two colours that differ
				// only in alpha count as different even though the RGB24 texture later drops
				// alpha.
				bool upEqualsRight = false;
				if (upColor.r == rightColor.r && upColor.g == rightColor.g && upColor.b == rightColor.b && upColor.a == rightColor.a)
				{
					upEqualsRight = true;
				}
				bool upEqualsLeft = false;
				if (upColor.r == leftColor.r && upColor.g == leftColor.g && upColor.b == leftColor.b && upColor.a == leftColor.a)
				{
					upEqualsLeft = true;
				}
				bool rightEqualsDown = false;
				if (rightColor.r == downColor.r && rightColor.g == downColor.g && rightColor.b == downColor.b && rightColor.a == downColor.a)
				{
					rightEqualsDown = true;
				}
				bool leftEqualsDown = false;
				if (leftColor.r == downColor.r && leftColor.g == downColor.g && leftColor.b == downColor.b && leftColor.a == downColor.a)
				{
					leftEqualsDown = true;
				}
				// A corner takes a neighbour's colour only when the two neighbours that touch that
				// corner match, and neither of them matches the neighbour opposite it. If all four
				// neighbours are equal, every test fails and the block stays solid centre colour,
				// which is what happens for a 1x1 image.
				if (upEqualsLeft && !leftEqualsDown && !upEqualsRight)
				{
					scaled2x[topLeftX + 2 * extract_bitmap_sizex * topLeftY] = upColor;
				}
				// up equals right here, so writing rightColor is the same as writing upColor.
				if (upEqualsRight && !upEqualsLeft && !rightEqualsDown)
				{
					scaled2x[topRightX + 2 * extract_bitmap_sizex * topRightY] = rightColor;
				}
				// left equals down here, so leftColor and downColor are interchangeable.
				if (leftEqualsDown && !rightEqualsDown && !upEqualsLeft)
				{
					scaled2x[bottomLeftX + 2 * extract_bitmap_sizex * bottomLeftY] = leftColor;
				}
				// This is the mirror of the top-left rule across both axes and uses the down-right
				// neighbour pair.
				if (rightEqualsDown && !upEqualsRight && !leftEqualsDown)
				{
					scaled2x[bottomRightX + 2 * extract_bitmap_sizex * bottomRightY] = downColor;
				}
			}
		}
		// The doubling must come after the loop and before the next pass. That pass reads scaled2x
		// with the doubled width as stride and writes with twice that. Doubling earlier would
		// misindex both buffers.
		extract_bitmap_sizex *= 2;
		extract_bitmap_sizey *= 2;
		// This is the same pass again, with scaled2x as input and scaled4x as output. The
		// wrap-around now uses the doubled dimensions.
		for (int y = 0; y < extract_bitmap_sizey; y++)
		{
			for (int x = 0; x < extract_bitmap_sizex; x++)
			{
				int left = x - 1;
				if (left < 0)
				{
					left = extract_bitmap_sizex - 1;
				}
				int right = x + 1;
				if (right == extract_bitmap_sizex)
				{
					right = 0;
				}
				int up = y - 1;
				if (up < 0)
				{
					up = extract_bitmap_sizey - 1;
				}
				int down = y + 1;
				if (down == extract_bitmap_sizey)
				{
					down = 0;
				}
				// The input is the buffer written by the first pass. Its width equals the current
				// value of extract_bitmap_sizex.
				Color32 centerColor = scaled2x[x + y * extract_bitmap_sizex];
				Color32 upColor = scaled2x[x + up * extract_bitmap_sizex];
				Color32 rightColor = scaled2x[right + y * extract_bitmap_sizex];
				Color32 leftColor = scaled2x[left + y * extract_bitmap_sizex];
				Color32 downColor = scaled2x[x + down * extract_bitmap_sizex];
				int topLeftX = x * 2;
				int topLeftY = y * 2;
				int topRightX = x * 2 + 1;
				int topRightY = y * 2;
				int bottomLeftX = x * 2;
				int bottomLeftY = y * 2 + 1;
				int bottomRightX = x * 2 + 1;
				int bottomRightY = y * 2 + 1;
				// The output stride is twice the already-doubled width: four times the original
				// width. For a 3x2 source that is 12, within scaled4x's 96 elements.
				scaled4x[topLeftX + 2 * extract_bitmap_sizex * topLeftY] = centerColor;
				scaled4x[topRightX + 2 * extract_bitmap_sizex * topRightY] = centerColor;
				scaled4x[bottomLeftX + 2 * extract_bitmap_sizex * bottomLeftY] = centerColor;
				scaled4x[bottomRightX + 2 * extract_bitmap_sizex * bottomRightY] = centerColor;
				bool upEqualsRight = false;
				if (upColor.r == rightColor.r && upColor.g == rightColor.g && upColor.b == rightColor.b && upColor.a == rightColor.a)
				{
					upEqualsRight = true;
				}
				bool upEqualsLeft = false;
				if (upColor.r == leftColor.r && upColor.g == leftColor.g && upColor.b == leftColor.b && upColor.a == leftColor.a)
				{
					upEqualsLeft = true;
				}
				bool rightEqualsDown = false;
				if (rightColor.r == downColor.r && rightColor.g == downColor.g && rightColor.b == downColor.b && rightColor.a == downColor.a)
				{
					rightEqualsDown = true;
				}
				bool leftEqualsDown = false;
				if (leftColor.r == downColor.r && leftColor.g == downColor.g && leftColor.b == downColor.b && leftColor.a == downColor.a)
				{
					leftEqualsDown = true;
				}
				if (upEqualsLeft && !leftEqualsDown && !upEqualsRight)
				{
					scaled4x[topLeftX + 2 * extract_bitmap_sizex * topLeftY] = upColor;
				}
				if (upEqualsRight && !upEqualsLeft && !rightEqualsDown)
				{
					scaled4x[topRightX + 2 * extract_bitmap_sizex * topRightY] = rightColor;
				}
				if (leftEqualsDown && !rightEqualsDown && !upEqualsLeft)
				{
					scaled4x[bottomLeftX + 2 * extract_bitmap_sizex * bottomLeftY] = leftColor;
				}
				if (rightEqualsDown && !upEqualsRight && !leftEqualsDown)
				{
					scaled4x[bottomRightX + 2 * extract_bitmap_sizex * bottomRightY] = downColor;
				}
			}
		}
		// After this second doubling, the fields match scaled4x's dimensions. The texture
		// constructor relies on that, because SetPixels32 needs an array whose length equals width
		// times height.
		extract_bitmap_sizex *= 2;
		extract_bitmap_sizey *= 2;
		// RGB24 stores no alpha channel. Any alpha in the scaled pixels affects only the equality
		// tests above, not the stored texture.
		Texture2D texture = new Texture2D(extract_bitmap_sizex, extract_bitmap_sizey, TextureFormat.RGB24, gen_mipmaps);
		// SetPixels32 takes rows bottom-up, so row 0 of scaled4x becomes the bottom row of the
		// texture. This is the same row order extract_bitmap's array is indexed in.
		texture.SetPixels32(scaled4x);
		// Clamp stops sampling at the texture border. Repeat tiles it, which matches the
		// wrap-around neighbours used during scaling.
		if (tex_clamp)
		{
			texture.wrapMode = TextureWrapMode.Clamp;
		}
		else
		{
			texture.wrapMode = TextureWrapMode.Repeat;
		}
		texture.filterMode = FilterMode.Bilinear;
		// Apply uploads the pixels to the GPU. Passing gen_mipmaps rebuilds the mip chain from the
		// new level 0 when mipmaps were requested in the constructor.
		texture.Apply(gen_mipmaps);
		return texture;
	}

	/// <summary>
	/// Works like the 4X method with a third pass from scaled4x into scaled8x. After return, the
	/// size fields are eight times their post-extract_bitmap values. Memory grows quickly: a
	/// 256x256 source needs 4,194,304 elements for scaled8x alone, besides the two smaller buffers.
	/// </summary>
	private Texture2D extract_bitmap_tex_8X(int offset, ref byte[] res, bool tex_clamp, bool gen_mipmaps)
	{
		Color32[] source = extract_bitmap(offset, ref res);
		Color32[] scaled2x = new Color32[extract_bitmap_sizex * 2 * extract_bitmap_sizey * 2];
		Color32[] scaled4x = new Color32[extract_bitmap_sizex * 4 * extract_bitmap_sizey * 4];
		// All three buffers are allocated up front from the unscaled field values, before any
		// doubling.
		Color32[] scaled8x = new Color32[extract_bitmap_sizex * 8 * extract_bitmap_sizey * 8];
		for (int y = 0; y < extract_bitmap_sizey; y++)
		{
			for (int x = 0; x < extract_bitmap_sizex; x++)
			{
				int left = x - 1;
				if (left < 0)
				{
					left = extract_bitmap_sizex - 1;
				}
				int right = x + 1;
				if (right == extract_bitmap_sizex)
				{
					right = 0;
				}
				int up = y - 1;
				if (up < 0)
				{
					up = extract_bitmap_sizey - 1;
				}
				int down = y + 1;
				if (down == extract_bitmap_sizey)
				{
					down = 0;
				}
				Color32 centerColor = source[x + y * extract_bitmap_sizex];
				Color32 upColor = source[x + up * extract_bitmap_sizex];
				Color32 rightColor = source[right + y * extract_bitmap_sizex];
				Color32 leftColor = source[left + y * extract_bitmap_sizex];
				Color32 downColor = source[x + down * extract_bitmap_sizex];
				int topLeftX = x * 2;
				int topLeftY = y * 2;
				int topRightX = x * 2 + 1;
				int topRightY = y * 2;
				int bottomLeftX = x * 2;
				int bottomLeftY = y * 2 + 1;
				int bottomRightX = x * 2 + 1;
				int bottomRightY = y * 2 + 1;
				scaled2x[topLeftX + 2 * extract_bitmap_sizex * topLeftY] = centerColor;
				scaled2x[topRightX + 2 * extract_bitmap_sizex * topRightY] = centerColor;
				scaled2x[bottomLeftX + 2 * extract_bitmap_sizex * bottomLeftY] = centerColor;
				scaled2x[bottomRightX + 2 * extract_bitmap_sizex * bottomRightY] = centerColor;
				bool upEqualsRight = false;
				if (upColor.r == rightColor.r && upColor.g == rightColor.g && upColor.b == rightColor.b && upColor.a == rightColor.a)
				{
					upEqualsRight = true;
				}
				bool upEqualsLeft = false;
				if (upColor.r == leftColor.r && upColor.g == leftColor.g && upColor.b == leftColor.b && upColor.a == leftColor.a)
				{
					upEqualsLeft = true;
				}
				bool rightEqualsDown = false;
				if (rightColor.r == downColor.r && rightColor.g == downColor.g && rightColor.b == downColor.b && rightColor.a == downColor.a)
				{
					rightEqualsDown = true;
				}
				bool leftEqualsDown = false;
				if (leftColor.r == downColor.r && leftColor.g == downColor.g && leftColor.b == downColor.b && leftColor.a == downColor.a)
				{
					leftEqualsDown = true;
				}
				if (upEqualsLeft && !leftEqualsDown && !upEqualsRight)
				{
					scaled2x[topLeftX + 2 * extract_bitmap_sizex * topLeftY] = upColor;
				}
				if (upEqualsRight && !upEqualsLeft && !rightEqualsDown)
				{
					scaled2x[topRightX + 2 * extract_bitmap_sizex * topRightY] = rightColor;
				}
				if (leftEqualsDown && !rightEqualsDown && !upEqualsLeft)
				{
					scaled2x[bottomLeftX + 2 * extract_bitmap_sizex * bottomLeftY] = leftColor;
				}
				if (rightEqualsDown && !upEqualsRight && !leftEqualsDown)
				{
					scaled2x[bottomRightX + 2 * extract_bitmap_sizex * bottomRightY] = downColor;
				}
			}
		}
		// This is the first doubling. The next loop reads scaled2x with stride 2 * original width
		// and writes scaled4x with stride 4 * original width.
		extract_bitmap_sizex *= 2;
		extract_bitmap_sizey *= 2;
		for (int y = 0; y < extract_bitmap_sizey; y++)
		{
			for (int x = 0; x < extract_bitmap_sizex; x++)
			{
				int left = x - 1;
				if (left < 0)
				{
					left = extract_bitmap_sizex - 1;
				}
				int right = x + 1;
				if (right == extract_bitmap_sizex)
				{
					right = 0;
				}
				int up = y - 1;
				if (up < 0)
				{
					up = extract_bitmap_sizey - 1;
				}
				int down = y + 1;
				if (down == extract_bitmap_sizey)
				{
					down = 0;
				}
				Color32 centerColor = scaled2x[x + y * extract_bitmap_sizex];
				Color32 upColor = scaled2x[x + up * extract_bitmap_sizex];
				Color32 rightColor = scaled2x[right + y * extract_bitmap_sizex];
				Color32 leftColor = scaled2x[left + y * extract_bitmap_sizex];
				Color32 downColor = scaled2x[x + down * extract_bitmap_sizex];
				int topLeftX = x * 2;
				int topLeftY = y * 2;
				int topRightX = x * 2 + 1;
				int topRightY = y * 2;
				int bottomLeftX = x * 2;
				int bottomLeftY = y * 2 + 1;
				int bottomRightX = x * 2 + 1;
				int bottomRightY = y * 2 + 1;
				scaled4x[topLeftX + 2 * extract_bitmap_sizex * topLeftY] = centerColor;
				scaled4x[topRightX + 2 * extract_bitmap_sizex * topRightY] = centerColor;
				scaled4x[bottomLeftX + 2 * extract_bitmap_sizex * bottomLeftY] = centerColor;
				scaled4x[bottomRightX + 2 * extract_bitmap_sizex * bottomRightY] = centerColor;
				bool upEqualsRight = false;
				if (upColor.r == rightColor.r && upColor.g == rightColor.g && upColor.b == rightColor.b && upColor.a == rightColor.a)
				{
					upEqualsRight = true;
				}
				bool upEqualsLeft = false;
				if (upColor.r == leftColor.r && upColor.g == leftColor.g && upColor.b == leftColor.b && upColor.a == leftColor.a)
				{
					upEqualsLeft = true;
				}
				bool rightEqualsDown = false;
				if (rightColor.r == downColor.r && rightColor.g == downColor.g && rightColor.b == downColor.b && rightColor.a == downColor.a)
				{
					rightEqualsDown = true;
				}
				bool leftEqualsDown = false;
				if (leftColor.r == downColor.r && leftColor.g == downColor.g && leftColor.b == downColor.b && leftColor.a == downColor.a)
				{
					leftEqualsDown = true;
				}
				if (upEqualsLeft && !leftEqualsDown && !upEqualsRight)
				{
					scaled4x[topLeftX + 2 * extract_bitmap_sizex * topLeftY] = upColor;
				}
				if (upEqualsRight && !upEqualsLeft && !rightEqualsDown)
				{
					scaled4x[topRightX + 2 * extract_bitmap_sizex * topRightY] = rightColor;
				}
				if (leftEqualsDown && !rightEqualsDown && !upEqualsLeft)
				{
					scaled4x[bottomLeftX + 2 * extract_bitmap_sizex * bottomLeftY] = leftColor;
				}
				if (rightEqualsDown && !upEqualsRight && !leftEqualsDown)
				{
					scaled4x[bottomRightX + 2 * extract_bitmap_sizex * bottomRightY] = downColor;
				}
			}
		}
		// This is the second doubling. The fields now equal scaled4x's dimensions, which the third
		// pass uses both for wrap-around and as its read stride.
		extract_bitmap_sizex *= 2;
		extract_bitmap_sizey *= 2;
		for (int y = 0; y < extract_bitmap_sizey; y++)
		{
			for (int x = 0; x < extract_bitmap_sizex; x++)
			{
				int left = x - 1;
				if (left < 0)
				{
					left = extract_bitmap_sizex - 1;
				}
				int right = x + 1;
				if (right == extract_bitmap_sizex)
				{
					right = 0;
				}
				int up = y - 1;
				if (up < 0)
				{
					up = extract_bitmap_sizey - 1;
				}
				int down = y + 1;
				if (down == extract_bitmap_sizey)
				{
					down = 0;
				}
				// In the third pass, each pixel of the 4x image is again split into a 2x2 block.
				// The same neighbour rules decide which corners take a neighbour's colour.
				Color32 centerColor = scaled4x[x + y * extract_bitmap_sizex];
				Color32 upColor = scaled4x[x + up * extract_bitmap_sizex];
				Color32 rightColor = scaled4x[right + y * extract_bitmap_sizex];
				Color32 leftColor = scaled4x[left + y * extract_bitmap_sizex];
				Color32 downColor = scaled4x[x + down * extract_bitmap_sizex];
				int topLeftX = x * 2;
				int topLeftY = y * 2;
				int topRightX = x * 2 + 1;
				int topRightY = y * 2;
				int bottomLeftX = x * 2;
				int bottomLeftY = y * 2 + 1;
				int bottomRightX = x * 2 + 1;
				int bottomRightY = y * 2 + 1;
				// The output stride is twice the 4x width, that is eight times the original width.
				// For a 3x2 source the last write is 47 + 48 * 15 = 767, the final element of
				// scaled8x's 768.
				scaled8x[topLeftX + 2 * extract_bitmap_sizex * topLeftY] = centerColor;
				scaled8x[topRightX + 2 * extract_bitmap_sizex * topRightY] = centerColor;
				scaled8x[bottomLeftX + 2 * extract_bitmap_sizex * bottomLeftY] = centerColor;
				scaled8x[bottomRightX + 2 * extract_bitmap_sizex * bottomRightY] = centerColor;
				bool upEqualsRight = false;
				if (upColor.r == rightColor.r && upColor.g == rightColor.g && upColor.b == rightColor.b && upColor.a == rightColor.a)
				{
					upEqualsRight = true;
				}
				bool upEqualsLeft = false;
				if (upColor.r == leftColor.r && upColor.g == leftColor.g && upColor.b == leftColor.b && upColor.a == leftColor.a)
				{
					upEqualsLeft = true;
				}
				bool rightEqualsDown = false;
				if (rightColor.r == downColor.r && rightColor.g == downColor.g && rightColor.b == downColor.b && rightColor.a == downColor.a)
				{
					rightEqualsDown = true;
				}
				bool leftEqualsDown = false;
				if (leftColor.r == downColor.r && leftColor.g == downColor.g && leftColor.b == downColor.b && leftColor.a == downColor.a)
				{
					leftEqualsDown = true;
				}
				if (upEqualsLeft && !leftEqualsDown && !upEqualsRight)
				{
					scaled8x[topLeftX + 2 * extract_bitmap_sizex * topLeftY] = upColor;
				}
				if (upEqualsRight && !upEqualsLeft && !rightEqualsDown)
				{
					scaled8x[topRightX + 2 * extract_bitmap_sizex * topRightY] = rightColor;
				}
				if (leftEqualsDown && !rightEqualsDown && !upEqualsLeft)
				{
					scaled8x[bottomLeftX + 2 * extract_bitmap_sizex * bottomLeftY] = leftColor;
				}
				if (rightEqualsDown && !upEqualsRight && !leftEqualsDown)
				{
					scaled8x[bottomRightX + 2 * extract_bitmap_sizex * bottomRightY] = downColor;
				}
			}
		}
		// This third doubling makes the fields equal scaled8x's dimensions, 8 times the original
		// width and height, as the texture constructor below requires.
		extract_bitmap_sizex *= 2;
		extract_bitmap_sizey *= 2;
		// The texture settings are the same as in the 4X method. Only the pixel array passed to
		// SetPixels32 differs.
		Texture2D texture = new Texture2D(extract_bitmap_sizex, extract_bitmap_sizey, TextureFormat.RGB24, gen_mipmaps);
		texture.SetPixels32(scaled8x);
		if (tex_clamp)
		{
			texture.wrapMode = TextureWrapMode.Clamp;
		}
		else
		{
			texture.wrapMode = TextureWrapMode.Repeat;
		}
		texture.filterMode = FilterMode.Bilinear;
		texture.Apply(gen_mipmaps);
		// The caller owns the returned texture. The scaled buffers are not kept anywhere after
		// this return.
		return texture;
	}
}
