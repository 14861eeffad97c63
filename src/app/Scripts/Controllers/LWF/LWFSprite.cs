/*
 * Plays an LWF movie as a sequence of named clips. Awake scales the object and calls Initialize,
 * which loads flag, track, bytes and texture assets through LWFAsset, passes them to Load and
 * picks an opening clip. Parsed animation and tracking tables sit in static dictionaries keyed by
 * asset path or type name, so sprites sharing a source parse it only once. Each Update advances
 * the movie, starts the next queued clip when none is current, fires frame events, and loops,
 * finishes or stops the clip at its last frame while calling the start, event and complete
 * delegates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class LWFSprite : LWFObject {
	public bool useAdditionalColor;
	public bool trackObject;

	/// <summary>
	/// The flags and track paths double as the keys of the static tables below; see GetAnimationID
	/// and GetTrackID.
	/// </summary>
	public LWFAsset animationBytesAsset = new LWFAsset();
	public LWFAsset animationTextureAsset = new LWFAsset();
	public LWFAsset animationFlagsAsset = new LWFAsset();
	public LWFAsset trackFlagsAsset = new LWFAsset();

	public float defaultScale = 1.0f;
	public bool playOnStart = true;
	public bool loopedOnStart = true;

	public Action<string> animationStartDelegate = null;
	public Action<string> animationCompleteDelegate = null;
	public Action<string> animationEventDelegate = null;

	/// <summary>
	/// These tables are shared by every instance. The first sprite that loads a given ID fills
	/// them, and later sprites with that ID read the same parsed copy.
	/// </summary>
	protected static Dictionary<string, Dictionary<string, LWFAnimationInfo>> allAnimations = new Dictionary<string, Dictionary<string, LWFAnimationInfo>>();
	protected static Dictionary<string, Dictionary<int, Vector3>> allTrackedPositions = new Dictionary<string, Dictionary<int, Vector3>>();
	protected static Dictionary<string, Dictionary<int, Vector3>> allTrackedRotations = new Dictionary<string, Dictionary<int, Vector3>>();

	/// <summary>
	/// Inclusive frame range of the current clip: a start of 10 with 5 frames gives 10..14.
	/// </summary>
	protected int startFrame = 0;
	protected int endFrame = 0;

	/// <summary>
	/// Holds clips waiting to play; UpdateAnimation takes the next one only when no clip is
	/// current.
	/// </summary>
	protected Queue<LWFAnimationClip> animationQueue = new Queue<LWFAnimationClip>();
	protected float playSpeed = 1.0f;
	private double time = 0;

	public bool isLoaded {
		get { return lwf != null; }
	}

	public bool isPlaying {
		get { return isLoaded ? lwf.rootMovie.playing : false; }
	}

	public int currentFrame {
		get { return isLoaded ? lwf.rootMovie.currentFrame : 1; }
	}

	public LWFAnimationClip currentAnimationClip {
		get;
		private set;
	}

	public float PlaySpeed {
		get { return playSpeed; }
	}

	protected virtual void Awake() {
		transform.localScale = Vector3.one * defaultScale;
		Initialize();
	}

	protected virtual void Start() { }

	private float loopTimer = 1;
	public override void Update() {
		UpdateAnimation(Time.deltaTime);
	}

	public void UpdateAnimation(float delta) {
		// Nothing advances or dequeues until the LWF exists and callUpdate is set, so clips queued
		// earlier simply wait.
		if (!callUpdate || lwf == null) { return; }

		if (isPlaying) {
			// The step is capped at the time left to endFrame (frames remaining times lwf.tick),
			// so a single call doesn't play past the clip. For example, with endFrame 20, current
			// frame 18 and tick 0.0333, a 0.1 step at speed 1 is cut to 0.0667.
			float playTime = delta * playSpeed;
			float playToEndTime = (endFrame - currentFrame) * lwf.tick;
			if (playTime > playToEndTime) {
				UpdateLWF(playToEndTime, int.MinValue, int.MinValue, false, false);
			} else {
				UpdateLWF(playTime, int.MinValue, int.MinValue, false, false);
			}
		}

		// A new clip starts only after the current one has been cleared by Stop, PlayClips or a
		// finished PlayOnce. It can end in this same call: a one-frame PlayOnce clip has endFrame
		// equal to startFrame.
		if (currentAnimationClip == null) {
			if (animationQueue.Count > 0) {
				currentAnimationClip = animationQueue.Dequeue();
			}

			if (currentAnimationClip != null) {

				// set start frame, end frame and start current animation clip
				startFrame = currentAnimationClip.animInfo.startFrame;
				endFrame = startFrame + currentAnimationClip.animInfo.frameCount - 1;

				// A non-negative offset counts from the first frame and a negative one from the
				// last. With frames 10..14, offset 2 gives 12, offset -1 gives 14, and offset -10
				// gives 5, which is clamped to 10.
				int frame = currentAnimationClip.offset >= 0 ? startFrame + currentAnimationClip.offset : endFrame + currentAnimationClip.offset + 1;
				frame = Mathf.Clamp(frame, startFrame, endFrame);
				SetAnimationFrame(frame, true);

				if (currentAnimationClip.clipStartDelegate != null) {
					currentAnimationClip.clipStartDelegate();
				}

				if (animationStartDelegate != null) {
					animationStartDelegate(currentAnimationClip.animInfo.animation);
				}
			}
		}

		if (currentAnimationClip != null) {
			// Fires each event whose frame has been reached, in frame order because event lists
			// are sorted when parsed. Clips built without an event list have a null queue and skip
			// this loop.
			while (currentAnimationClip.eventQueue != null && currentAnimationClip.eventQueue.Count > 0 && currentAnimationClip.eventQueue.Peek().eventStart <= currentFrame) {
				LWFEventInfo eventInfo = currentAnimationClip.eventQueue.Dequeue();

				if (animationEventDelegate != null) {
					animationEventDelegate(eventInfo.eventID);
				}
			}

			// A loop clip rewinds and refills its events when nothing is queued, and otherwise
			// gives way to the queued clip by calling Stop. Either way, the complete delegate
			// receives the finished clip's name.
			if (currentAnimationClip.clipType == LWFAnimationClipType.Loop) {
				if (this.currentFrame >= endFrame) {
					var prevClip = currentAnimationClip;
					if (animationQueue.Count > 0) {
						Stop();
					} else {
						lwf.rootMovie.GotoAndPlay(startFrame);

						// set event queues back to 0
						if (currentAnimationClip.animInfo.eventList != null) {
							currentAnimationClip.eventQueue = new Queue<LWFEventInfo>(currentAnimationClip.animInfo.eventList);
						}
					}

					if (animationCompleteDelegate != null) {
						animationCompleteDelegate(prevClip.animInfo.animation);
					}
				}
			} else if (currentAnimationClip.clipType == LWFAnimationClipType.PlayOnce) {
				if (this.currentFrame >= endFrame) {
					var prevClip = currentAnimationClip;
					Stop();

					if (animationCompleteDelegate != null) {
						animationCompleteDelegate(prevClip.animInfo.animation);
					}
				}
			} else if (currentAnimationClip.clipType == LWFAnimationClipType.Stop) {
				// A Stop clip ends in the same call it starts in, leaving the movie halted on the
				// frame chosen from its offset.
				Stop();
			}
		}

	}

	/// <summary>
	/// Unity runs a coroutine right away up to its first yield, so the asset loads in LoadLWF
	/// happen before the play calls below. Without playOnStart, Stop leaves the movie halted with
	/// no current clip.
	/// </summary>
	public virtual void Initialize() {
		// load the LWF object
		StartCoroutine("LoadLWF");
		
		if (playOnStart) {
			if (loopedOnStart) {
				PlayLoopedClip();
			} else {
				PlayClipOnce();
			}
		} else {
			Stop();
		}
	}

	/// <summary>
	/// Flags and track data are read first so the shared tables exist. A failed load is only
	/// logged, and Load is still called afterwards.
	/// </summary>
	protected virtual IEnumerator LoadLWF() {
		HashSet<string> loadingAssets = new HashSet<string> ();

		// load the animation flags
		if (!string.IsNullOrEmpty(animationFlagsAsset.assetPath)) {
			TextAsset result = animationFlagsAsset.LoadAsset<TextAsset>();
			if (result != null) {
				LoadAnimationInfo (result);
			} else {
				Debug.LogError("Failed to load Animation Flags: " + animationFlagsAsset.assetPath);
			}
		}

		// load the track flags
		if (!string.IsNullOrEmpty(trackFlagsAsset.assetPath)) {
			TextAsset result = trackFlagsAsset.LoadAsset<TextAsset>();
			if (result != null) {
				LoadTrackingInfo (result);
			} else {
				Debug.LogError("Failed to load Track Flags: " + trackFlagsAsset.assetPath);
			}
		}

		// load the bytes file
		TextAsset bytesFile = null;
		bytesFile = animationBytesAsset.LoadAsset<TextAsset>();
		if (bytesFile == null) {
			Debug.LogError("Failed to load Bytes File: " +  animationBytesAsset.assetPath);
		}

		// load the texture file
		Texture2D texture = null;
		texture = animationTextureAsset.LoadAsset<Texture2D>();
		if (texture == null) {
			Debug.LogError("Failed to load Texture File: " + animationTextureAsset.assetPath);
		}

		while (loadingAssets.Count > 0) {
			yield return null;
		}

		// Both loaders ignore the name passed in and return the bytes and texture already loaded
		// above.
		var m_lwfDataLoader = new Func<string, byte[]>((filename) => { return bytesFile.bytes; });
		var m_textureLoader = new Func<string, Texture2D>((filename) => {return texture; });

		this.Load(this.animationBytesAsset.assetPath, this.animationTextureAsset.assetPath, String.Empty, 0.0f, 0.00001f, 0, null, null, true, this.useAdditionalColor, null, null, null, m_lwfDataLoader, m_textureLoader, null, "LWF");
		lwf.FitForHeight(1);
	}

	public static Dictionary<string, LWFAnimationInfo> GetAnimationInfo(string animID) {
		if (allAnimations.ContainsKey(animID)) {
			return allAnimations[animID];
		}

		return null;
	}

	/// <summary>
	/// Each non-blank row gives a name, a start frame and a frame count in its first three columns,
	/// and a row named ADDITIONALCOLORS only turns on useAdditionalColor. An ID is parsed only
	/// once; later calls return early and reuse the first table.
	/// </summary>
	public virtual void LoadAnimationInfo(TextAsset data) {
		if (data == null) {
			Debug.LogError("Error: Failed to load animation flags. <" + this.GetType().ToString() + ">");
			return;
		}
		
		// if we have loaded this then return
		string id = GetAnimationID();
		if (allAnimations.ContainsKey(id)) {
			return;
		}

		allAnimations[id] = new Dictionary<string, LWFAnimationInfo>();
		var processedText = data.text;
		var all_rows = processedText.Split(new char[]{'\n'});

		const string kAdditionalColorFlag = "ADDITIONALCOLORS";
		const string kEventFlag = "EVENT";
		const char kDelimiter = '|';
		
		for(int row = 0; row < all_rows.Length; row++) {
			var rowString = all_rows[row];
			if (rowString.Trim() == string.Empty) {
				continue;
			}
			var cols = GHTool.ParseRow(rowString);
			var animation = cols[0].Trim();
			var startFrame = Convert.ToInt32(cols[1]);
			var frameCount = Convert.ToInt32(cols[2]);

			if (animation == kAdditionalColorFlag) {
				useAdditionalColor = true;
				continue;
			}

			LWFEventInfo eventInfo = null;
			// Event rows pack EVENT, the animation and the event ID with '|' and use the
			// start-frame column as the event frame: "EVENT|attack|hit" at frame 42 adds event
			// "hit" at frame 42 to "attack".
			if (animation.StartsWith(kEventFlag)) {
				var eventRows = animation.Split(kDelimiter);
				animation = eventRows[1];
				eventInfo = new LWFEventInfo(eventRows[2], startFrame);
			}

			// An event row may come before its animation's own row; the entry is created here and
			// filled in later. A repeated plain row overwrites the earlier frame values.
			if (!allAnimations[id].ContainsKey(animation)) {
				allAnimations[id][animation] = new LWFAnimationInfo();
			}

			var animInfo = allAnimations[id][animation];
			if (eventInfo != null) {
				if (animInfo.eventList == null) {
					animInfo.eventList = new List<LWFEventInfo>();
				}
				animInfo.eventList.Add(eventInfo);						
			} else {
				animInfo.startFrame = startFrame;
				animInfo.frameCount = frameCount;
				animInfo.animation = animation;
			}
		}

		// Sorting by frame lets UpdateAnimation stop at the first event not yet reached; OrderBy
		// keeps file order for events on the same frame.
		foreach (var anim in allAnimations[id].Keys) {
			if (allAnimations[id][anim].eventList != null) {
				allAnimations[id][anim].eventList = allAnimations[id][anim].eventList.OrderBy(o => o.eventStart).ToList();
			}
		}
	}

	/// <summary>
	/// Each row is frame, x, y and a rotation in radians. The invariant culture makes '.' the
	/// decimal mark whatever the device locale.
	/// </summary>
	public void LoadTrackingInfo(TextAsset data) {
		if (data == null) {
			Debug.LogError("Error: Failed to load track flags. <" + this.GetType().ToString() + ">");
			return;
		}

		// if we have loaded this then return
		string id = GetTrackID();
		if (allTrackedPositions.ContainsKey(id) || allTrackedRotations.ContainsKey(id)) {
			return;
		}

		allTrackedPositions[id] = new Dictionary<int, Vector3>();
		allTrackedRotations[id] = new Dictionary<int, Vector3>();

		var processedText = data.text;
		var all_rows = processedText.Split(new char[]{'\n'});

		for(int row = 0; row < all_rows.Length; row++) {
			var rowString = all_rows[row];
			if (rowString.Trim() == string.Empty) {
				continue;
			}
			var cols = GHTool.ParseRow(rowString);
			var frame = Convert.ToInt32(cols[0]);
			var x = (float)Convert.ToDouble(cols[1], CultureInfo.InvariantCulture);
			var y = (float)Convert.ToDouble(cols[2], CultureInfo.InvariantCulture);
			var rot = (float)Convert.ToDouble(cols[3], CultureInfo.InvariantCulture);

			allTrackedPositions[id][frame] = new Vector3(x, y, 0.0f);
			// The radian value becomes a Z-axis Euler angle in degrees, so 1.5708 becomes about
			// (0, 0, 90).
			allTrackedRotations[id][frame] = (Vector3.forward * rot) * Mathf.Rad2Deg;
		}
	}

	public virtual void PlayClipOnce(int offset = 0, Action onAnimStart = null, Action onAnimEnd = null) {
		// Plays the whole movie, frames 1 to totalFrames; before the LWF is loaded, the length is
		// 0.
		var clipLength = lwf != null ? lwf.rootMovie.totalFrames : 0;
		PlayClipOnce(1, clipLength, offset, onAnimStart, onAnimEnd);
	}

	public virtual void PlayClipOnce(int startFrame, int clipLength, int offset = 0, Action onAnimStart = null, Action onAnimEnd = null) {
		PlayClipOnce(new LWFAnimationInfo(startFrame, clipLength, string.Empty), offset, onAnimStart, onAnimEnd);
	}

	public virtual void PlayClipOnce(LWFAnimationInfo animInfo, int offset = 0, Action onAnimStart = null, Action onAnimEnd = null) {
		var animClip = new LWFAnimationClip(animInfo, LWFAnimationClipType.PlayOnce, offset, onAnimStart, onAnimEnd, null);
		PlayClip(animClip);
	}

	public virtual void PlayLoopedClip(int offset = 0, Action onAnimStart = null, Action onAnimEnd = null) {
		var clipLength = lwf != null ? lwf.rootMovie.totalFrames : 0;
		PlayLoopedClip(1, clipLength, offset, onAnimStart, onAnimEnd);
	}

	public virtual void PlayLoopedClip(int startFrame, int clipLength, int offset = 0, Action onAnimStart = null, Action onAnimEnd = null) {
		PlayLoopedClip(new LWFAnimationInfo(startFrame, clipLength, string.Empty), offset, onAnimStart, onAnimEnd);
	}

	public virtual void PlayLoopedClip(LWFAnimationInfo animInfo, int offset = 0, Action onAnimStart = null, Action onAnimEnd = null) {
		var animClip = new LWFAnimationClip(animInfo, LWFAnimationClipType.Loop, offset, onAnimStart, onAnimEnd, null);
		PlayClip(animClip);
	}

	public virtual void PlayClip(LWFAnimationClip animClip) {
		PlayClips(new LWFAnimationClip[]{animClip});
	}

	/// <summary>
	/// The queue is emptied and the current clip dropped without calling Stop, so that clip's end
	/// callback doesn't fire. The closing Update advances the old playback by this frame's delta,
	/// then dequeues the first new clip straight away.
	/// </summary>
	public virtual void PlayClips(params LWFAnimationClip[] animations) {
		ClearQueue();
		currentAnimationClip = null;
		QueueClips(animations);
		Update();
	}

	public virtual void QueueClip(LWFAnimationClip animClip) {
		animationQueue.Enqueue(animClip);
	}

	public virtual void QueueClips(params LWFAnimationClip[] animations) {
		for (int i = 0; i < animations.Length; i++) {
			QueueClip(animations[i]);
		}
	}

	// Functions that take string
	public virtual void PlayAnimation(string anim, LWFAnimationClipType animType = LWFAnimationClipType.PlayOnce, int offset = 0, Action onAnimStart = null, Action onAnimEnd = null) {
		var animInfo = GetLWFAnimationInfo(anim);
		if (animInfo != null) {
			var clip = new LWFAnimationClip(animInfo, animType, offset, onAnimStart, onAnimEnd, animInfo.eventList);
			PlayClip(clip);
		}
	}

	public virtual void QueueAnimation(string anim, LWFAnimationClipType animType = LWFAnimationClipType.PlayOnce, int offset = 0, Action onAnimStart = null, Action onAnimEnd = null) {
		var animInfo = GetLWFAnimationInfo(anim);
		if (animInfo != null) {
			var clip = new LWFAnimationClip(animInfo, animType, offset, onAnimStart, onAnimEnd, animInfo.eventList);
			QueueClip(clip);
		}
	}

	public virtual LWFAnimationInfo GetLWFAnimationInfo(string anim) {
		LWFAnimationInfo animInfo = null;

		string id = GetAnimationID();
		if (allAnimations.ContainsKey(id)) {
			allAnimations[id].TryGetValue(anim, out animInfo);
		}

		if (animInfo == null) {
			Debug.LogError("<" + anim + "> animation info does not exist");
		}

		return animInfo;
	}

	/// <summary>
	/// Sprites without a flags asset share one table keyed by their runtime type name.
	/// </summary>
	public virtual string GetAnimationID() {
		if (animationFlagsAsset.assetPath.Length > 0) {
			return animationFlagsAsset.assetPath;
		}
		return this.GetType().ToString();
	}

	public virtual string GetTrackID() {
		if (trackFlagsAsset.assetPath.Length > 0) {
			return trackFlagsAsset.assetPath;
		}
		return this.GetType().ToString();
	}

	public virtual void SetAnimationSpeed(float speed = 1.0f) {
		playSpeed = speed;
	}

	/// <summary>
	/// A zero-time UpdateLWF runs after the jump, so the change is processed without advancing
	/// playback.
	/// </summary>
	public virtual void SetAnimationFrame(int frame, bool play = true) {
		if (lwf != null) {
			if (play) {
				lwf.rootMovie.GotoAndPlay(frame);
			} else {
				lwf.rootMovie.GotoAndStop(frame);
			}
			
			UpdateLWF(0.0f, int.MinValue, int.MinValue, false, false);
		}
	}

	public virtual void Play() {
		if (lwf != null) {
			lwf.rootMovie.Play();
		}
	}

	/// <summary>
	/// Pause only halts the movie and keeps the current clip and queue. Stop also clears the clip
	/// and calls its end callback, so the next queued clip can start.
	/// </summary>
	public override void Pause() {
		if (lwf != null) {
			lwf.rootMovie.Stop();
		}
	}
	
	public virtual void Stop() {
		if (lwf != null) {
			lwf.rootMovie.Stop();
		}

		var prevClip = currentAnimationClip;
		currentAnimationClip = null;
		
		if (prevClip != null && prevClip.clipEndDelegate != null) {
			prevClip.clipEndDelegate();
		}
	}
	
	public virtual void ClearQueue() {
		animationQueue.Clear();
	}
	
	/// <summary>
	/// Afterwards isLoaded is false and UpdateAnimation does nothing. Cached LWF data is released
	/// under the bytes asset path it was loaded by.
	/// </summary>
	public void Unload() {
		lwfDestroyCallbacks.Clear();
		lwfLoadCallbacks = new List<Action<LWFObject>>();
		lwfDestroyCallbacks = new List<Action<LWFObject>>();
		
		LWF.UnityRenderer.ResourceCache.SharedInstance().UnloadLWFData(this.animationBytesAsset.assetPath);
		lwf = null;
	}

	/// <summary>
	/// LWFTrackObject reads these two getters every frame. With trackObject set, the track table
	/// for GetTrackID() must already be loaded, and a frame with no row gives Vector3.zero.
	/// </summary>
	public Vector3 GetTrackedItemPosition() {
		if (trackObject) {
			Vector3 position;
			allTrackedPositions[GetTrackID()].TryGetValue(currentFrame, out position);
			return position;
		}
		return Vector3.zero;
	}

	public Vector3 GetTrackeItemRotation() {
		if (trackObject) {
			Vector3 rotation;
			allTrackedRotations[GetTrackID()].TryGetValue(currentFrame, out rotation);
			return rotation;
		}
		return Vector3.zero;
	}
}
