/*
 * Builds and drives an on-screen ad player in Unity UI: a screen-space overlay canvas with an
 * optional dimmed background, banner image and close button, plus rewind and play/pause buttons
 * and a countdown text. The ShowBanner overloads check or derive a rectangle and pass it to the
 * DrawBanner overloads, which create the objects, store them in the items dictionary under fixed
 * keys and call Compose to place them for the current orientation. The audio source must already
 * hold a clip before drawing, because the timer text reads its length; BuildPlayer creates that
 * source. StartPlayProgressUpdater then polls playback and reports milestones, progress and
 * completion through events, and HideBanner destroys everything and empties items.
 */
namespace Adman {
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;

    public class AdmanBanner {

        /// <summary>
        /// Base gap between controls; it also sets Indent to 32 × 1.5 = 48.
        /// </summary>
        private static readonly int ButtonSpacing = 32;
        /// <summary>
        /// Fraction of a side kept as a margin: on a 1080-unit side, 1% is 10.8 units.
        /// </summary>
        private static readonly float Spacing = 0.01f;
        /// <summary>
        /// Scale for the rewind and play buttons. The close button uses 0.5, and the timer gets
        /// font size 60 − 7 = 53 and height 63 from it.
        /// </summary>
        private static readonly float ScaleFactor = 0.6f;

        /// <summary>
        /// Set by ScaleBanner and returned by GetScale. A zero value means the banner is drawn at
        /// its native size.
        /// </summary>
        protected float scale;
        /// <summary>
        /// Playback time in seconds seen at the last poll. The quartile checks compare against it,
        /// and it is reset to 0 on completion.
        /// </summary>
        protected float positionValue;
        protected AdmanData data;

        private Text timer;
		/// <summary>
		/// Margin used by ComposeControls and Compose. The action row sits 48 × 1.5 = 72 units
		/// above the bottom anchor.
		/// </summary>
		private readonly float Indent = ButtonSpacing * 1.5f;
        /// <summary>
        /// UI and audio objects keyed "canvas", "background", "banner", "rewind", "action",
        /// "close", "timer" and "audio". The "background", "banner" and "close" entries exist only
        /// when the ad has a banner. HideBanner clears every entry.
        /// </summary>
        protected Dictionary<string,GameObject> items;
        /// <summary>
        /// Shorter side of the canvas, recomputed on each Compose. It sets the banner's left margin
        /// in landscape.
        /// </summary>
        private float minDisplaySide;
        protected Texture2D image;
        protected PlayerControls controls;
        protected AudioSource source;
        protected MonoBehaviour parent;

        public event BannerStringDelegate StatEventReached;
        public event ChangeProgressDelegate ChangeProgress;
        public event BannerEmptyDelegate OnCompletion;
        public event BannerEmptyDelegate OnClick;
        public event BannerEmptyDelegate OnPrepared;
        public event StateChangedDelegate StateChanged;
		public event BannerStringDelegate BannerTouched;

		public AdmanBanner(MonoBehaviour parent)
		{
			this.parent = parent;
			
			controls = new PlayerControls();

			// The GraphicRaycaster added to the canvas only delivers clicks through an
			// EventSystem. If the scene has none, one with a standalone input module is created.
			if (GameObject.FindObjectOfType<EventSystem>() == null) {
				GameObject eventObject = new GameObject("EventSystem", typeof (EventSystem));
				eventObject.AddComponent<StandaloneInputModule>();
			}

			items = new Dictionary<string, GameObject>();
		}

		/// <summary>
		/// Places the action button at (ox, 72) and lines up the timer to its right and the rewind
		/// button to its left on the same row. Both are measured from the bottom-centre anchors
		/// that SetAnchors gives them. Requires "action", "timer" and "rewind" to be in items
		/// already.
		/// </summary>
		private void ComposeControls(float ox)
		{
			var content = items["action"].GetComponent<RectTransform>();
			content.anchoredPosition = new Vector3 (ox, Indent * 1.5f, 0);
			float initialY = content.anchoredPosition.y;

			var timerRect = items["timer"].GetComponent<RectTransform>();
			// With the 160-wide timer, the offset is ox + 67.2 + 106.7 ≈ ox + 173.9.
			float rtIndent = ox + (Indent * 1.4f) + (timerRect.rect.width * 2 / 3);
			timerRect.anchoredPosition = new Vector3 (rtIndent, initialY, 0);

			var rewindRect = items["rewind"].GetComponent<RectTransform>();
			// The rewind button ends up half the action width, plus 48, plus its own width to the
			// left of ox.
			rtIndent = (content.rect.width / 2) + Indent + rewindRect.rect.width;
			rewindRect.anchoredPosition = new Vector3(ox - rtIndent, initialY, 0);

			if (items.ContainsKey("close")) {
				var closeRect = items["close"].GetComponent<RectTransform>();
				// The close button is anchored to the top-right corner, so (−48, −57.6) pulls it
				// inward from that corner.
				closeRect.anchoredPosition = new Vector3 (-Indent, -Indent * 1.2f, 0);
			}
		}

		/// <summary>
		/// Re-runs the layout, for use after the screen or canvas size changes.
		/// </summary>
		public void Rotate()
		{
			Compose ();
		}

        /// <summary>
        /// Lays out an existing banner from the canvas rectangle. In portrait it centres a square
        /// banner above the controls. In landscape it pushes the banner to the left and moves the
        /// controls right. DrawBanner must have run first.
        /// </summary>
        protected void Compose()
        {
        	float value;

			var c = items["canvas"].GetComponent<RectTransform>();
			var r = c.rect;

			if (r.width > r.height)
        		minDisplaySide = r.height;
        	else
        		minDisplaySide = r.width;

			// "close" is created in the same banner-only branch as "background", so its presence
			// means a background exists to stretch over the canvas.
			if (items.ContainsKey("close")) {
				ResizeBanner(items["background"].GetComponent<Image>(), 
					new Vector2(r.width,r.height));
			}

			var content = items["action"].GetComponent<RectTransform>();

			// Default control placement. The landscape branch replaces it when an image is set.
			ComposeControls(content.rect.width / 6);

			if (Screen.orientation == ScreenOrientation.Portrait
				|| Screen.orientation == ScreenOrientation.PortraitUpsideDown) {
				if (items.ContainsKey("banner")) {
					float m;
					if (r.width > r.height)
						m = r.height;
					else
						m = r.width;

					// Square side = shorter side less 1% less the control height. For a 1080×1920
					// canvas with 60-high controls: 1080 − 10.8 − 60 = 1009.2, and bannerBottom =
					// 960 − 504.6 = 455.4.
					value = m - (m * Spacing) - content.rect.height;
		        	var bannerBottom = (r.height / 2) - (value / 2);
		        	var overlap = (content.anchoredPosition.y + content.rect.height) - bannerBottom;
		        	
		        	// If the centred banner would cover the control row (top at 72 + height), the
		        	// banner shrinks by the overlap plus 32 more.
		        	if (bannerBottom < content.anchoredPosition.y + content.rect.height) {
		        		value -= overlap + ButtonSpacing;
		        	}

					var img = items["banner"].GetComponent<Image>();
		        	ResizeBanner(img, new Vector2(value, value));
		        	// Without a banner texture, AddButton adds no Image, so img can be null here.
		        	if (img != null) {
		        		img.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 0);
		        	}

				}
			} else {
        		// The landscape layout is only applied when the subclass has set an image.
        		if (image != null) {
        			ComposeControls(r.width * 0.27f);

        			if (items.ContainsKey("banner")) {
	        			var controlsContainer = items["rewind"].GetComponent<RectTransform>();
	                    // The height minus 2% becomes the side. For 1920×1080 that is 1058.4,
	                    // under 0.75 × 1920 = 1440, so it is kept. Only a narrow canvas triggers
	                    // the reduction by two rewind widths and 32.
	                    value = r.height - (r.height * Spacing * 2);

	                    if (value > r.width * 0.75f) {
	                    	value = value - (controlsContainer.rect.width * 2) - ButtonSpacing;
	                    }

	                    var width = value;

	                    var img = items["banner"].GetComponent<Image>();
	                    ResizeBanner(img, new Vector2(value, value));

						var bannerRect = items["banner"].GetComponent<RectTransform>();
						// The offset leaves a 1% gap at the left edge. For 1920×1080 and a 1058.4
						// side: −(960 − 529.2 − 10.8) = −420, so the left edge lands at −949.2
						// against the canvas edge at −960.
						value = r.width / 2 - width / 2 - minDisplaySide * Spacing;

						bannerRect.anchoredPosition = new Vector3 (-value,
							bannerRect.anchoredPosition.y, 0);

						controlsContainer = items["close"].GetComponent<RectTransform>();
						controlsContainer.anchoredPosition = new Vector2 (-Indent * 1.3f, -Indent * 1.3f);
        			}
        		}
        	}
        }

        /// <summary>
        /// Sets the size to size × scale, with a scale of 0 treated as 1. For example, 300×250 at
        /// scale 2 gives 600×500. Unlike the two-argument overload, it does not check img for null.
        /// </summary>
        public static Image ResizeBanner(Image img, Vector2 size, float scale) {
        	if (scale == 0f)
        		scale = 1f;
            size.x *= scale;
            size.y *= scale;
            img.rectTransform.sizeDelta = size;
            return img;
        }

        /// <summary>
        /// Ignores a null image, which is what a banner button without a texture yields.
        /// </summary>
        public static void ResizeBanner(Image img, Vector2 size) {
        	if (img == null)
        		return;
            img.rectTransform.sizeDelta = size;
        }

        /// <summary>
        /// anchorMin is taken from (x1, x2) and anchorMax from (y1, y2), so callers pass (0.5, 0,
        /// 0.5, 0) for bottom-centre and (1, 1, 1, 1) for top-right.
        /// </summary>
        public void SetAnchors(GameObject el, float x1, float x2, float y1, float y2)
        {
        	var rect = el.GetComponent<RectTransform>();
        	rect.anchorMin = new Vector2(x1, x2);
			rect.anchorMax = new Vector2(y1, y2);
        }

        /// <summary>
        /// Polls the audio source. The milestone checks compare the current time with the previous
        /// poll's time, then positionValue is overwritten. Polling reschedules itself only while
        /// time has not moved back.
        /// </summary>
        protected void StartPlayProgressUpdater() {
			
            if (source.time >= positionValue) {
                var val = source.time;
                // The rewind button stays hidden until the first poll that sees playback.
                if (!items["rewind"].activeSelf)
                	items["rewind"].SetActive(true);

				// The close button appears once the whole seconds played reach skipTime. With
				// skipTime 5, a time of 5.2 floors to 5 and shows it; with no skipTime it never
				// appears.
				if (data.settings.allowSkip) {
					if (data.settings.skipTime != null && 
						Math.Floor(val) >= data.settings.skipTime &&
						items.ContainsKey("close")) {
						items["close"].SetActive(true);
					}
				}

                float qt;

                // Each milestone fires on the first poll within half a second of its mark. For a
                // 40 s clip the first quartile window is 9.5–10.5 s. The 0.8 s polling interval
                // may hit a window on two polls; the second finds the last position inside it.
                qt = source.clip.length * 0.25f;
                if (val >= qt - 0.5f && val <= qt + 0.5f && positionValue < qt - 0.5f) {
                	SendStatEvent(AdmanStat.FirstQuartile);
                }

                qt = source.clip.length * 0.5f;
                if (val >= qt - 0.5f && val <= qt + 0.5f && positionValue < qt - 0.5f) {
                	SendStatEvent(AdmanStat.SecondQuartile);
                	SendStatEvent(AdmanStat.Midpoint);
                }

                qt = source.clip.length * 0.75f;
                if (val >= qt - 0.5f && val <= qt + 0.5f && positionValue < qt - 0.5f) {
                	SendStatEvent(AdmanStat.ThirdQuartile);
                }

                positionValue = val;

                if (ChangeProgress != null)
                	ChangeProgress(source.time, source.clip.length);

                // Shows whole seconds remaining, padded to two digits. For a 40 s clip at 12.3 s,
                // floor(27.7) gives "00:27"; at 35.5 s it gives "00:04".
                if (Math.Floor(source.clip.length - val) >= 10) {
                	timer.text = "00:" + Math.Floor(source.clip.length - val);
                } else {
                	timer.text = "00:0" + Math.Floor(source.clip.length - val);
                }

                // Queues the next poll through the parent's coroutine with a 0.8 s delay. This is
                // the only place polling continues.
                parent.StartCoroutine(Timer.Start(0.8f, false, () => {
	                StartPlayProgressUpdater();
                }));
            }

            // The first branch has just set positionValue to source.time, so this runs only when
            // it did not: the reported time has fallen below the last poll. Completion is then
            // raised once and the rewind button hidden.
            if (positionValue > source.time) {
                timer.text = "00:00";
                if (OnCompletion != null)
                	OnCompletion();
                positionValue = 0f;
                items["rewind"].SetActive(false);
            }
		}

        /// <summary>
        /// Destroys any previous audio object and creates a fresh one with a new AudioSource.
        /// Callers must assign a clip before DrawBanner reads its length.
        /// </summary>
        protected void BuildPlayer() {
			if (items.ContainsKey("audio") && items["audio"] != null) {
                GameObject.Destroy(items["audio"]);
                source = null;
                items["audio"] = null;
            }

            if (source == null) {
                items["audio"] = new GameObject("AdmanAudioSource");
                source = items["audio"].AddComponent<AudioSource>();
            }
        }

        public float GetScale() {
            return this.scale;
        }

        protected void DrawBanner(int x, int y) {
            DrawBanner(x, y, 0);
        }

        /// <summary>
        /// A null banner makes the width lookup throw. If the banner exists, the error is rethrown.
        /// Without a sound source nothing is drawn. Otherwise an audio-only player is drawn with an
        /// empty rectangle.
        /// </summary>
        protected void DrawBanner(int x, int y, int layer) {
        	try {
            	DrawBanner(new Rect(x, y, data.banner.width, data.banner.height), layer);
        	} catch (NullReferenceException) {
        		// Only a missing banner is handled here; any other null reference is not hidden.
        		if (data.banner != null)
        			throw;
        		if (data.sound == null || data.sound.src == null) 
        			return;

        		DrawBanner(new Rect(0, 0, 0, 0), layer);	
        	}
        }

        protected void DrawBanner(int x, int y, string sortingLayer) {
        	try {
            	DrawBanner(new Rect(x, y, data.banner.width, data.banner.height), sortingLayer);
            } catch (NullReferenceException) {
        		if (data.banner != null)
        			throw;
        		if (data.sound == null || data.sound.src == null) 
        			return;

        		DrawBanner(new Rect(0, 0, 0, 0), sortingLayer);	
        	}
        }

        protected void DrawBanner(int x, int y, int layer, string sortingLayer) {
        	try {
        		DrawBanner(new Rect(x, y, data.banner.width, data.banner.height), layer, sortingLayer);
        	} catch (NullReferenceException) {
        		if (data.banner != null)
        			throw;
        		if (data.sound == null || data.sound.src == null) 
        			return;

        		DrawBanner(new Rect(0, 0, 0, 0), layer, sortingLayer);	
        	}
		}

        /// <summary>
        /// Draws first, because the canvas object is only created there. The layer is then
        /// overwritten after DrawBanner set it to 0.
        /// </summary>
        protected void DrawBanner(Rect position, int layer) {
        	DrawBanner(position);

			items["canvas"].layer = layer;
        }

		protected void DrawBanner(Rect position, string sortingLayer) {
			DrawBanner(position);

			items["canvas"].GetComponent<Canvas>().sortingLayerName = sortingLayer;
        }

        protected void DrawBanner(Rect position, int layer, string sortingLayer) {
        	DrawBanner(position);

			items["canvas"].layer = layer;
			items["canvas"].GetComponent<Canvas>().sortingLayerName = sortingLayer;
        }

        /// <summary>
        /// Creates the canvas and all controls, reusing objects already in items for keys that
        /// exist. It then runs Compose and, for a banner, reports an impression.
        /// </summary>
        protected void DrawBanner(Rect position) {
            GameObject canvasBlock = new GameObject("AdmanBannerCanvas");
            
            if (!items.ContainsKey("canvas"))
            	items.Add("canvas", canvasBlock);

            items["canvas"].layer = 0;

	        var canvas = items["canvas"].GetComponent<Canvas>();
	        if (canvas == null)
	        	canvas = items["canvas"].AddComponent<Canvas>();

	        canvas.renderMode = RenderMode.ScreenSpaceOverlay;

            // Lets the canvas buttons receive pointer clicks, together with the EventSystem from
            // the constructor.
            items["canvas"].AddComponent<GraphicRaycaster>();

            canvas.transform.position = new Vector3(position.x, position.y, 0);

            // The dimmed background, banner button and close button exist only when the ad has a
            // banner.
            if (data.banner != null) {
	            var background = new GameObject("AdmanBackgroundTexture");
	            if (!items.ContainsKey("background"))
	            	items.Add("background", background);

	            var img = items["background"].GetComponent<Image> ();
	            if (img == null)
	            	img = items["background"].AddComponent<Image> ();

				img.transform.SetParent (canvas.transform);
				AddTexture(img);

	            var banner = new GameObject("AdmanBannerImage");
	            if (!items.ContainsKey("banner"))
	            	items.Add("banner", banner);

	            // A banner click raises OnClick. If image is null, AddButton returns without
	            // adding a button or image.
	            AddButton(canvas.transform, items["banner"], image,
            		delegate {
        				if (OnClick != null)
        					OnClick();
            	});
        	}

            var rewind = new GameObject("AdmanBannerRewind");
            if (!items.ContainsKey("rewind"))
            	items.Add("rewind", rewind);

            AddButton (canvas.transform, items["rewind"], controls.rewind,
            	delegate {
        			ChangeAdmanState(AdmanState.Rewind);
            }, ScaleFactor);

            SetAnchors(items["rewind"], 0.5f, 0f, 0.5f, 0f);
			var controlRect = items["rewind"].GetComponent<Image>().rectTransform;
			// The rewind button is widened by 20 and shortened by 7 from its height, so it ends up
			// 20 wider than it is tall.
			controlRect.sizeDelta = new Vector2 (controlRect.sizeDelta.y + 20, controlRect.sizeDelta.y - 7);

			// Hidden until StartPlayProgressUpdater sees playback.
			items["rewind"].SetActive(false);

            var action = new GameObject("AdmanBannerAction");
            if (!items.ContainsKey("action"))
            	items.Add("action", action);

            AddButton(canvas.transform, items["action"], controls.play,
            	delegate {
        			ChangeAdmanState(AdmanState.PlaybackAction);
            }, ScaleFactor);

            SetAnchors(items["action"], 0.5f, 0f, 0.5f, 0f);
			controlRect = items["action"].GetComponent<Image>().rectTransform;
			controlRect.sizeDelta = new Vector2 (controlRect.sizeDelta.x - 7, controlRect.sizeDelta.y);

            if (data.banner != null) {
	            var close = new GameObject("AdmanBannerClose");
	            if (!items.ContainsKey("close"))
	            	items.Add("close", close);

	            AddButton(canvas.transform, items["close"], controls.close,
		            	delegate {
	        			HideBanner();
		            }, ScaleFactor - 0.1f);
	            SetAnchors(items["close"], 1f, 1f, 1f, 1f);
	            // Hidden until the skip time is reached during playback.
	            items["close"].SetActive(false);
            }
	        
            var t = new GameObject("AdmanBannerTimer");
            if (!items.ContainsKey("timer"))
            	items.Add("timer", t);

			timer = items["timer"].GetComponent<Text>();
			if (timer == null)
				timer = items["timer"].AddComponent<Text>();
			timer.transform.SetParent(canvas.transform);

			// Starts at the full clip length, using the same padding as the progress updater: 8.6
			// s shows "00:08".
			if (source.clip.length >= 10) {
				timer.text = "00:" + Math.Floor(source.clip.length);
			} else {
				timer.text = "00:0" + Math.Floor(source.clip.length);
			}

			timer.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
			timer.fontSize = (int)(ScaleFactor * 100) - 7;

			var timerRect = items["timer"].GetComponent<RectTransform> ();
			timerRect.sizeDelta = new Vector2(160, (int)(ScaleFactor * 100) + 3);

            SetAnchors(items["timer"], 0.5f, 0f, 0.5f, 0f);
            // Runs last, because Compose reads the action, timer and rewind objects created above.
            Compose();
            if (data.banner != null)
            	SendStatEvent(AdmanStat.Impression);
        }

		/// <summary>
		/// Builds the button, then scales its image from its current rect by scale.
		/// </summary>
		private void AddButton(Transform t, GameObject obj, Texture2D texture, UnityEngine.Events.UnityAction cb, float scale) {
			AddButton(t, obj, texture, cb);
			var image = obj.GetComponent<Image>();
            ResizeBanner(image,
            	new Vector2(image.rectTransform.rect.width,
            		image.rectTransform.rect.height), scale);
		}

		/// <summary>
		/// Fills a canvas-sized texture with black at 70% opacity and shows it as a sprite
		/// stretched over the canvas. Sizes are truncated to whole pixels.
		/// </summary>
		private void AddTexture(Image img) {
	        Texture2D texture;
	        Color[] pixels;
	        var background = new Color (0f, 0f, 0f, 0.7f);

	        var c = items["canvas"].GetComponent<RectTransform>();
	        texture = new Texture2D((int)c.rect.width, (int)c.rect.height);
	        pixels = texture.GetPixels();
	        for (var i = 0; i < pixels.Length; i++) {
	        	pixels[i] = background;
	        }

	        texture.SetPixels(pixels);
	        texture.Apply();

			img.sprite = Sprite.Create(texture,
				new Rect(0, 0, (int)c.rect.width, (int)c.rect.height), 
				new Vector2(0, 0));
        	
        	img.rectTransform.sizeDelta = 
            	new Vector2(
            		c.rect.width,
            		c.rect.height);
        }

        /// <summary>
        /// Replaces the sprite with one covering the whole texture, pivoted at the bottom-left.
        /// </summary>
        private void UpdateTexture(Image el, Texture2D texture) {
			el.sprite = Sprite.Create(texture,
				new Rect(0, 0, texture.width, texture.height), 
				new Vector2(0, 0));
        }

        /// <summary>
        /// Paused shows the play icon; every other state shows the pause icon.
        /// </summary>
        protected void TogglePlaybackImage(AdmanState st) {
        	if (st == AdmanState.Paused)
        		UpdateTexture(items["action"].GetComponent<Image>(), controls.play);
        	else
				UpdateTexture(items["action"].GetComponent<Image>(), controls.pause);
        }

        /// <summary>
        /// Turns obj into a clickable image under t, reusing any Button and Image it already has. A
        /// null texture leaves obj unchanged.
        /// </summary>
        private void AddButton(Transform t, GameObject obj, Texture2D texture, UnityEngine.Events.UnityAction cb) {
        	if (texture == null) {
				return;
        	}

			var btn = obj.GetComponent<Button>();
			if (btn == null)
				btn = obj.AddComponent<Button>();

			btn.gameObject.SetActive(true);
			btn.transform.SetParent(t);
			
			// A button kept from an earlier show drops its old callback first.
			btn.onClick.RemoveAllListeners();
			if (cb != null)
				btn.onClick.AddListener(cb);

			var img = obj.GetComponent<Image>();
			if (img == null)
				img = obj.AddComponent<Image>();

			img.transform.SetParent(t);
			img.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
			btn.targetGraphic = img;
        }

        /// <summary>
        /// Without a canvas object or Canvas component, reports ScreenSpaceCamera instead of
        /// throwing.
        /// </summary>
        public RenderMode GetRenderMode() {
        	if (!items.ContainsKey("canvas") || items["canvas"] == null) {
				return RenderMode.ScreenSpaceCamera;
        	}

        	var canvas = items["canvas"].GetComponent<Canvas>();
        	if (canvas == null) {
				return RenderMode.ScreenSpaceCamera;
        	}

        	return canvas.renderMode;
        }

        /// <summary>
        /// Does nothing until a canvas with a Canvas component exists.
        /// </summary>
        public void SetRenderMode(RenderMode mode) {
        	if (!items.ContainsKey("canvas") || items["canvas"] == null)
        		return;

        	var canvas = items["canvas"].GetComponent<Canvas>();
        	if (canvas != null)
        		items["canvas"].GetComponent<Canvas>().renderMode = mode;
        }

        /// <summary>
        /// Destroys the canvas, and with it every control parented to it, plus the audio object.
        /// Clearing items makes the next DrawBanner build everything anew, and makes a second
        /// HideBanner return early.
        /// </summary>
        public void HideBanner() {
            if (!items.ContainsKey("canvas"))
            	return;

            // The dimming texture and its sprite are not objects of the canvas: they go with it.
            if (items.ContainsKey("background")) {
            	var sprite = items["background"].GetComponent<Image>().sprite;
            	GameObject.Destroy(sprite.texture);
            	GameObject.Destroy(sprite);
            }
        	GameObject.Destroy(items["canvas"]);
            GameObject.Destroy(items["audio"]);
            items.Clear();
        }

        public void ShowBanner() {
            ShowBanner(0, 0, 0);
        }
        
        public void ShowBanner(int layer, string sortingLayer) {
            ShowBanner(0, 0, layer, sortingLayer);
        }
        
        public void ShowBanner(int x, int y) {
            ShowBanner(x, y, 0);
        }

        /// <summary>
        /// Same fallback as DrawBanner for a missing banner. This path draws an empty rectangle
        /// directly, which the Rect overloads below would reject.
        /// </summary>
        public void ShowBanner(int x, int y, int layer) {
        	try {
            	ShowBanner(new Rect(x, y, data.banner.width, data.banner.height),
            		layer);
            } catch (NullReferenceException) {
            	if (data.banner != null)
            		throw;
            	if (data.sound == null || data.sound.src == null) 
            		return;
            	DrawBanner(new Rect(0, 0, 0, 0), layer);
			}
        }
        
        public void ShowBanner(int x, int y, int layer, string sortingLayer) {
        	try {
	            ShowBanner(new Rect(x, y, data.banner.width, data.banner.height),
	            	layer, sortingLayer);
            } catch (NullReferenceException) {
            	if (data.banner != null)
            		throw;
            	if (data.sound == null || data.sound.src == null) 
            		return;
            	DrawBanner(new Rect(0, 0, 0, 0), layer, sortingLayer);	
			}
        }
        
        public void ShowBanner(Rect position) {
            ShowBanner(position, 0);
        }

        /// <summary>
        /// A zero width or height is rejected with an exception before anything is drawn.
        /// </summary>
        public void ShowBanner(Rect position, int layer) {
            if (position.width == 0 || position.height == 0)
            	throw new Exception("Size for banner too small");
            DrawBanner(position, layer);
        }

		public void ShowBanner(Rect position, int layer, string sortingLayer) {
            if (position.width == 0 || position.height == 0)
            	throw new Exception("Size for banner too small");
            DrawBanner(position, layer, sortingLayer);
		}

        /// <summary>
        /// Stores the scale even when no banner exists. When one does, it resizes it from the
        /// sprite's native size, so repeated calls do not compound: a 300×250 sprite at 2 is always
        /// 600×500.
        /// </summary>
        public void ScaleBanner(float scale) {
            this.scale = scale;
            if (!items.ContainsKey("banner") || items["banner"] == null)
                return;

            var img = items["banner"].GetComponent<Image>();
            if (img == null || img.sprite == null)
                return;

            var size = img.sprite.rect;
            ResizeBanner(img, new Vector2(size.width, size.height), scale);
        }

		protected void TouchBanner(string url)
		{
			if (BannerTouched != null)
				BannerTouched(url);
		}

        /// <summary>
        /// Raises StateChanged if there is a subscriber. The rewind and play buttons report through
        /// this.
        /// </summary>
        protected void ChangeAdmanState(AdmanState st) {
        	if (StateChanged != null)
        		StateChanged(st);
        }

		protected void SendStatEvent(string stat) {
			if (StatEventReached != null)
				StatEventReached(stat);
		}

        protected void Prepared() {
        	if (OnPrepared != null)
        		OnPrepared();
        }
    }
}
