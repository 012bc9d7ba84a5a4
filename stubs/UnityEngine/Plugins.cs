// Stand-ins for the game's plug-ins and the services behind them, each named at its namespace:
// the device's notifications, its photo gallery, a texture-scaling script, the ad service and the store's billing.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Stand-in for UTNotifications (the device's push and local notifications).
namespace UTNotifications {
	public class Manager {
		public static Manager Instance { get; } = new Manager ();
		public Action<string, string> OnSendRegistrationId;
		// what was scheduled on the device: seconds from now, title, text, id
		public List<(int seconds, string title, string text, int id)> scheduled = new List<(int, string, string, int)> ();

		// the push service answers at once with the registration id that it makes for this device
		public bool Initialize (bool willHandleReceivedNotifications, int startId, bool incrementalId) {
			// The arguments are ignored, and the registration callback fires during this call.
			OnSendRegistrationId?.Invoke ("push-service stand-in", Guid.NewGuid ().ToString ("N"));
			return true;
		}

		/// <summary>
		/// userData and notificationProfile are ignored. The notification is only recorded and
		/// printed, and nothing is ever shown.
		/// </summary>
		public void ScheduleNotification (int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData, string notificationProfile) {
			scheduled.Add ((triggerInSeconds, title, text, id));
			Console.WriteLine ("Notification scheduled in " + triggerInSeconds + " s: " + title + " - " + text);
		}
	}
}

// Stand-in for Tastybits' NativeGallery (the device's photo gallery): the user picks the PNG file that a setting names.
namespace Tastybits.NativeGallery {
	public static class NativeGalleryController {
		public static string imagePath;

		public static void OpenGallery (Action<Texture2D> callback) {
			Texture2D picked = new Texture2D (1, 1);
			if (imagePath == null || !File.Exists (imagePath) || !picked.LoadImage (File.ReadAllBytes (imagePath))) {
				Debug.Log ("Gallery: no picture to pick");
				return;
			}
			picked.name = Path.GetFileName (imagePath);
			callback (picked);
		}
	}
}

// Stand-in for the TextureScale script that the game imported: resizes a texture's pixels in place.
namespace TextureManager {
	public static class TextureScale {
		public static void Bilinear (Texture2D texture, int newWidth, int newHeight) {
			Color[] source = texture.GetPixels ();
			int width = texture.width, height = texture.height;
			Color[] scaled = new Color[newWidth * newHeight];
			for (int y = 0; y < newHeight; y++) {
				float sy = newHeight > 1 ? (float)y * (height - 1) / (newHeight - 1) : 0;
				int y0 = (int)sy, y1 = Math.Min (y0 + 1, height - 1);
				for (int x = 0; x < newWidth; x++) {
					float sx = newWidth > 1 ? (float)x * (width - 1) / (newWidth - 1) : 0;
					int x0 = (int)sx, x1 = Math.Min (x0 + 1, width - 1);
					Color top = Color.Lerp (source[y1 * width + x0], source[y1 * width + x1], sx - x0);
					Color bottom = Color.Lerp (source[y0 * width + x0], source[y0 * width + x1], sx - x0);
					scaled[y * newWidth + x] = Color.Lerp (bottom, top, sy - y0);
				}
			}
			texture.Reinitialize (newWidth, newHeight);
			texture.SetPixels (scaled);
			texture.Apply ();
		}
	}
}

// Stand-in for Unity Ads (the ad service): an ad is always ready and is watched to its end.
namespace UnityEngine.Advertisements {
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		public static bool IsReady (string placementId) { return true; }
		public static void Show (string placementId, ShowOptions options) {
			Console.WriteLine ("Ad shown: " + placementId);
			options.resultCallback?.Invoke (ShowResult.Finished);
		}
	}
}

// Stand-in for the app store's billing (Unity IAP): it knows the products set up in the store and answers
// unpaid: every purchase fails, unless a test's own call sets paid.
namespace UnityEngine.Purchasing {
	public class Product {
		public string id, title, price;
	}

	public static class Store {
		public static bool paid;
		static Dictionary<string, Product> products = new Dictionary<string, Product> ();

		// the store's console: products as set up for the game
		static Store () {
			foreach (int points in new[] { 10, 20, 50, 100 })
				products["reputation" + points] = new Product { id = "reputation" + points, title = points + " Reputation Points", price = (points / 10 * 0.99m) + " USD" };
		}

		public static Product product (string id) { return products.TryGetValue (id, out Product found) ? found : null; }

		public static void purchase (string id, Action<Product> succeeded, Action<Product, string> failed) {
			Product wanted = product (id);
			if (wanted == null) failed (null, "unknown product " + id);
			else if (!paid) failed (wanted, "the payment was not made");
			else succeeded (wanted);
		}
	}
}
