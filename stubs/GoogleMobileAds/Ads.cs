/*
 * Stands in for the Google Mobile Ads plugin: no ad service is reached. An ad loads at once, and
 * what a player would see prints as a line: a banner that loads or is removed, an interstitial
 * that shows and, as if the player closed it, closes again.
 */
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api {
	public enum AdPosition { Bottom }

	public enum Gender { Unknown }

	public class AdSize {
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public class AdFailedToLoadEventArgs : EventArgs {
		public string Message;
	}

	public class AdRequest {
		public List<string> testDevices = new List<string>();
		public List<string> keywords = new List<string>();
		public Gender gender;
		public DateTime birthday;
		public bool childDirected;
		public Dictionary<string, string> extras = new Dictionary<string, string>();

		public class Builder {
			AdRequest m_request = new AdRequest();

			public Builder AddTestDevice (string deviceId) {
				m_request.testDevices.Add(deviceId);
				return this;
			}

			public Builder AddKeyword (string keyword) {
				m_request.keywords.Add(keyword);
				return this;
			}

			public Builder SetGender (Gender gender) {
				m_request.gender = gender;
				return this;
			}

			public Builder SetBirthday (DateTime birthday) {
				m_request.birthday = birthday;
				return this;
			}

			public Builder TagForChildDirectedTreatment (bool tag) {
				m_request.childDirected = tag;
				return this;
			}

			public Builder AddExtra (string key, string value) {
				m_request.extras[key] = value;
				return this;
			}

			public AdRequest Build () {
				return m_request;
			}
		}
	}

	// The events that the banner and the interstitial share.
	public class AdEvents {
		public event EventHandler<EventArgs> AdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
		public event EventHandler<EventArgs> AdOpened;
		public event EventHandler<EventArgs> AdClosing;
		public event EventHandler<EventArgs> AdClosed;
		public event EventHandler<EventArgs> AdLeftApplication;

		protected void loaded () {
			AdLoaded?.Invoke(this, EventArgs.Empty);
		}

		protected void openedAndClosed () {
			AdOpened?.Invoke(this, EventArgs.Empty);
			AdClosing?.Invoke(this, EventArgs.Empty);
			AdClosed?.Invoke(this, EventArgs.Empty);
		}
	}

	public class BannerView : AdEvents {
		public BannerView (string adUnitId, AdSize adSize, AdPosition position) {
		}

		public void LoadAd (AdRequest request) {
			Console.WriteLine("banner ad shown");
			loaded();
		}

		public void Destroy () {
			Console.WriteLine("banner ad removed");
		}
	}

	public class InterstitialAd : AdEvents {
		bool m_isLoaded;

		public InterstitialAd (string adUnitId) {
		}

		public void LoadAd (AdRequest request) {
			m_isLoaded = true;
			loaded();
		}

		public bool IsLoaded () {
			return m_isLoaded;
		}

		public void Show () {
			m_isLoaded = false;
			Console.WriteLine("interstitial ad shown");
			openedAndClosed();
		}

		public void Destroy () {
			m_isLoaded = false;
		}
	}
}
