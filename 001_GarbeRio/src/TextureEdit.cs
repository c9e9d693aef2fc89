/*
 * Static helpers that copy Texture2D objects and resample them with bilinear interpolation, mainly
 * to scale a texture by the ratio of the current screen to a 640x960 reference.
 * ScaleToCurrentScreenSize works out the target size and calls Scale, which checks the format and
 * hands off to ScaleBilinear. Each result is a new texture, and the source is only read, so it
 * must be readable.
 */
using UnityEngine;
using System;

public static class TextureEdit 
{
    private static float DefaultScreenWidth = 640f;
    private static float DefaultScreenHeight = 960f;
	
	public static Texture2D CopyTexture(Texture2D originalTexture)
	{
		TextureFormat format = originalTexture.format;
		return CopyTexture(originalTexture, format, false);
	}
	
	public static Texture2D CopyTexture(Texture2D originalTexture, TextureFormat format, bool mipmap)
	{
		Texture2D  copy = new Texture2D(originalTexture.width, originalTexture.height, format, mipmap);
		
		copy.SetPixels(originalTexture.GetPixels());
		copy.Apply(mipmap);

		return(copy);
	}
	
	public static Texture2D ScaleToCurrentScreenSize(Texture2D tex)
	{
		// Returns null rather than a copy at the reference size, so callers must null-check.
		if(Screen.width == DefaultScreenWidth && Screen.height == DefaultScreenHeight)
			return null;
		
		float widthRatio = Screen.width / DefaultScreenWidth;
		float heightRatio = Screen.height / DefaultScreenHeight;
		
		// On a 1280x1920 screen both ratios are 2, so a 100x50 texture becomes 200x100;
		// Convert.ToInt32 rounds to the nearest integer.
		int width = System.Convert.ToInt32(tex.width  * widthRatio);
		int height = System.Convert.ToInt32(tex.height  * heightRatio);
		
		return Scale(tex, width, height , tex.filterMode);
	}
	
	public static Texture2D Scale(Texture2D tex, int width, int height, FilterMode mode)
	{
		return Scale (tex, width, height, mode, tex.format, false);
	}

	public static Texture2D Scale(Texture2D tex, int width, int height, FilterMode mode, TextureFormat format, bool mipmap) 
	{
		// The check applies to the requested output format, not the source's; other formats throw.
		if ((format != TextureFormat.ARGB32 &&
		     format != TextureFormat.RGBA32 &&
		     format != TextureFormat.RGB24  &&
		     format != TextureFormat.Alpha8)) 
		{
			throw new Exception("Texture format is not supported: " + format);
		}
		
		// Any requested filter mode is replaced with bilinear, so the default branch below is not
		// reached.
		mode = FilterMode.Bilinear;
		
		Texture2D result = null;
		switch (mode) 
		{
		default:
			throw new Exception("Filter mode not implemented");
		case FilterMode.Bilinear:
			result = ScaleBilinear(tex, width, height, format, mipmap);
			break;
		}
		
		return result;
	}

	public static Texture2D ScaleBilinear(Texture2D tex, int width, int height, TextureFormat format, bool mipmap) 
	{
		Texture2D result = new Texture2D(width, height, format, mipmap);
		
		// Source pixels per destination pixel; scaling 100 wide to 200 gives 0.5, so destination x
		// 3 samples source x 1.5.
		float incX = ((float)tex.width) / ((float)width);
		float incY = ((float)tex.height) / ((float)height);
		
		
		Color tmpColor0 = new Color();
		Color tmpColor1 = new Color();
		Color tmpColor2 = new Color();
		Color tmpColor3 = new Color();
		
		
		for(int px=0; px<width; px++)
		{
			for(int py=0; py<height; py++)
			{
				
				int p0X = (int)Mathf.Floor((float)px * incX);
				int p0Y = (int)Mathf.Floor((float)py * incY);
				// Clamps neighbours at the right and top edges so the last column and row blend
				// with themselves instead of reading outside the texture.
				int p1X = p0X + 1;
				if(p1X >= tex.width)
					p1X = p0X;
				int p1Y = p0Y + 1;
				if(p1Y >= tex.height)
					p1Y = p0Y;
				
				// Fractional position inside the source cell: for x 1.5, p0X is 1 and rx is 0.5,
				// so pixels 1 and 2 get equal weight.
				float rx = ((float)px * incX - p0X);
				float ry = ((float)py * incY - p0Y);
				float rx1 = 1f - rx;
				float ry1 = 1f - ry;
				
				tmpColor0 = tex.GetPixel(p0X,p0Y);
				tmpColor1 = tex.GetPixel(p1X,p0Y);
				tmpColor2 = tex.GetPixel(p0X,p1Y);
				tmpColor3 = tex.GetPixel(p1X,p1Y);
				
				
				// Each channel is blended along x on both rows, then those two results along y.
				float blue   = rx1 * tmpColor0.b + rx * tmpColor1.b;
				float y2_blue = rx1 * tmpColor2.b + rx * tmpColor3.b;
				float b = ry1 * blue + ry * y2_blue;
				
				float g   = rx1 * tmpColor0.g + rx * tmpColor1.g;
				float y2_g = rx1 * tmpColor2.g + rx * tmpColor3.g;
				float gr = ry1 * g + ry * y2_g;
				
				float r    = rx1 * tmpColor0.r + rx * tmpColor1.r;
				float y2_r  = rx1 * tmpColor2.r + rx * tmpColor3.r;
				float red = ry1 * r + ry * y2_r;
				
				float a    = rx1 * tmpColor0.a + rx * tmpColor1.a;
				float y2_a  = rx1 * tmpColor2.a + rx * tmpColor3.a;
				float alpha = ry1 * a + ry * y2_a;
				
				result.SetPixel(px, py, new Color(red,gr,b, alpha));
			}
		}
		
		// SetPixel writes are not uploaded until Apply.
		result.Apply(mipmap);
		
		return result;
	}
	
}
