/*
 * Downloads textures by URL with UnityWebRequest and caches each result under both its URL and an
 * integer index, so each URL is fetched once. A new URL gets a pending entry, its callbacks queue
 * on that entry, and the _GetTexture coroutine fills the texture, files the entry by index, then
 * fires and clears the callbacks. Failed or unrecognised downloads stay cached under a negated
 * index, so the URL is not fetched again.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace Biped
{
	public class TextureCache
	{
		/// <summary>
		/// Starting at 2 keeps every issued index at 2 or above, so a negated failure index (-2,
		/// -3, …) never equals the -1 failure code.
		/// </summary>
		static int nextIdx = 2;
		public int textureIdx;
		public string url;
		public bool isPending;
		public Texture2D texture;
		public uint lastUse;
		public TextureCallBack aysnCB_;
		
		public TextureCache(string url_)
		{
			textureIdx = nextIdx++;
			url = url_;
			isPending = true;
		}
	}

	public class ImageCache : MonoSingleton<ImageCache>
	{
		public Dictionary<int, TextureCache> idx2Cache = new Dictionary<int, TextureCache>();
		public Dictionary<string, TextureCache> url2Cache = new Dictionary<string, TextureCache>();

		private Queue<int> LRURecord = new Queue<int>();

		/// <summary>
		/// Returns -1 for unknown or still pending URLs; a finished failure returns its stored
		/// negative index, e.g. -5.
		/// </summary>
		public int GetTextureIdx(string url)
		{
			TextureCache cache;
			if (url2Cache.TryGetValue(url, out cache))
			{
				if (!cache.isPending)
				{
					return cache.textureIdx;
				}
			}

			return -1;
		}

		/// <summary>
		/// Throws KeyNotFoundException for an index not yet filed; a failure index gives a null
		/// texture.
		/// </summary>
		public Texture2D GetTextureByIdx(int idx)
		{
			return idx2Cache[idx].texture;
		}

		public void CancelAsync(string url , TextureCallBack cb_)
		{
			TextureCache cache;
			if (url2Cache.TryGetValue(url, out cache))
			{
				// Only a pending entry holds callbacks; once finished they have already been
				// cleared.
				if (cache.isPending && cache.aysnCB_ != null)
				{
					cache.aysnCB_ -= cb_;
				}
			}
		}



		//  回调 url,-1表示获取失败
		public void AsyncTextureIdx(string url, TextureCallBack cb_)
		{
			TextureCache cache;
			// A finished entry calls back at once, before this returns; an earlier failure passes
			// its stored negative index rather than -1.
			if (url2Cache.TryGetValue(url, out cache))
			{
				if (cache.isPending)
				{
					cache.aysnCB_ += cb_;
				}
				else
				{
					cb_(url, cache.textureIdx);
				}
			}
			else
			{

				// The entry is added before the coroutine starts, so later calls for the same URL
				// join its callback list instead of downloading again.
				cache = new TextureCache(url);
				cache.aysnCB_ += cb_;
				url2Cache.Add(url, cache);
				StartCoroutine(_GetTexture(url, cache));
			}
		}

		public void AsyncGetTexture(string url)
		{
			TextureCache cache;
			if (!url2Cache.TryGetValue(url, out cache))
			{
				cache = new TextureCache(url);
				url2Cache.Add(url, cache);
				StartCoroutine(_GetTexture(url, cache));
			}
		}

		IEnumerator _GetTexture(string url ,TextureCache cache)
		{
			var www = UnityWebRequestTexture.GetTexture(url);
			yield return www.SendWebRequest();
			if (www.isNetworkError || www.isHttpError)
			{
				cache.texture = null;
				cache.isPending = false;
				// Negating e.g. 5 to -5 files the failure apart from successful indices, while
				// callbacks get -1.
				cache.textureIdx = -cache.textureIdx;
				idx2Cache.Add(cache.textureIdx, cache);
				if (cache.aysnCB_ != null)
				{
					cache.aysnCB_(url, -1);
				}
				cache.aysnCB_ = null;
			}
			else if(isJPGOrPNG(www.downloadHandler.data))
			{ 
				Texture2D texture2D = ((DownloadHandlerTexture)www.downloadHandler).texture;
				cache.texture = texture2D;
				cache.isPending = false;
				idx2Cache.Add(cache.textureIdx, cache);
				if (cache.aysnCB_ != null)
				{
					cache.aysnCB_(url, cache.textureIdx);
				}
				cache.aysnCB_ = null;
				Logger.LogInfo("cache image sucess url:" + url);
			}
			else
			{
				cache.texture = null;
				cache.isPending = false;
				cache.textureIdx = -cache.textureIdx;
				idx2Cache.Add(cache.textureIdx, cache);
				if (cache.aysnCB_ != null)
				{
					cache.aysnCB_(url, -1);
				}
				cache.aysnCB_ = null; 
				Logger.LogError("cache image unsupport format url:" + url);
			}

		}

		public static bool isJPGOrPNG(Byte[] data)
		{
			// Accepts data longer than 8 bytes whose first byte is 0x89 (start of the PNG
			// signature) or 0xFF (start of a JPEG marker); no other bytes are checked.
			return data.Length > 8 && (data[0] == 0x89 || data[0] == 0xFF);
		}
	}
}
