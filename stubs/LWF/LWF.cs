// Stand-in for the LWF runtime (namespace LWF): the LWF player with its root Movie, ColorTransform,
// UnityRenderer.ResourceCache and CombinedMeshRenderer.CombinedMeshComponent.
// Nothing is drawn and the LWF data is not read: the root movie is a frame clock that plays at the frame rate,
// goes to the frames it is sent to, and stops and plays when told.
using System;
using System.Collections.Generic;

namespace LWF
{
	public class Movie
	{
		private int m_currentFrame = 1;
		private int m_totalFrames = 1;
		private bool m_playing = true;
		internal float pendingTime = 0f;

		public int currentFrame
		{
			get { return m_currentFrame; }
		}

		// Without data the movie has as many frames as it has been played or sent to.
		public int totalFrames
		{
			get { return m_totalFrames; }
		}

		public bool playing
		{
			get { return m_playing; }
		}

		public void Play()
		{
			m_playing = true;
		}

		public void Stop()
		{
			m_playing = false;
		}

		public void GotoAndPlay(int frameNo)
		{
			GotoFrame(frameNo);
			m_playing = true;
		}

		public void GotoAndStop(int frameNo)
		{
			GotoFrame(frameNo);
			m_playing = false;
		}

		void GotoFrame(int frameNo)
		{
			m_currentFrame = Math.Max(1, frameNo);
			m_totalFrames = Math.Max(m_totalFrames, m_currentFrame);
			pendingTime = 0f;
		}

		internal void Advance(int frames)
		{
			GotoFrame(m_currentFrame + frames);
		}
	}

	public class LWF
	{
		private const float kFrameRate = 30f;

		private Movie m_rootMovie = new Movie();
		private float m_scaleByHeight = 1f;

		public Movie rootMovie
		{
			get { return m_rootMovie; }
		}

		// Seconds per frame.
		public float tick
		{
			get { return 1f / kFrameRate; }
		}

		public void FitForHeight(float stageHeight)
		{
			m_scaleByHeight = stageHeight;
		}

		// Plays the root movie on by the given time, a whole number of frames at a time.
		internal void Exec(float time)
		{
			if (!m_rootMovie.playing || time <= 0f)
			{
				return;
			}
			float pending = m_rootMovie.pendingTime + time;
			int frames = (int)Math.Floor(pending / tick + 0.0001f);
			if (frames > 0)
			{
				m_rootMovie.Advance(frames);
				pending = Math.Max(0f, pending - frames * tick);
			}
			m_rootMovie.pendingTime = pending;
		}
	}

	public class Color
	{
		public float red;
		public float green;
		public float blue;
		public float alpha;

		public Color(float r, float g, float b, float a)
		{
			red = r;
			green = g;
			blue = b;
			alpha = a;
		}
	}

	public class ColorTransform
	{
		public Color multi;
		public Color add;

		public ColorTransform(float multiRed, float multiGreen, float multiBlue, float multiAlpha,
			float addRed, float addGreen, float addBlue, float addAlpha)
		{
			multi = new Color(multiRed, multiGreen, multiBlue, multiAlpha);
			add = new Color(addRed, addGreen, addBlue, addAlpha);
		}
	}

	namespace UnityRenderer
	{
		// Keeps which LWF data files are loaded, by path.
		public class ResourceCache
		{
			private static ResourceCache instance;
			private HashSet<string> loadedData = new HashSet<string>();

			public static ResourceCache SharedInstance()
			{
				if (instance == null)
				{
					instance = new ResourceCache();
				}
				return instance;
			}

			internal void LoadLWFData(string lwfDataName)
			{
				loadedData.Add(lwfDataName);
			}

			public void UnloadLWFData(string lwfDataName)
			{
				loadedData.Remove(lwfDataName);
			}
		}
	}

	namespace CombinedMeshRenderer
	{
		// The renderer object of an LWF drawn as one combined mesh; keeps the additional colour set on it.
		public class CombinedMeshComponent : UnityEngine.MonoBehaviour
		{
			private UnityEngine.Color additionalColor = new UnityEngine.Color(0f, 0f, 0f, 0f);

			public void SetAdditionalColor(UnityEngine.Color color)
			{
				additionalColor = color;
			}
		}
	}
}
