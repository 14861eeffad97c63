/*
 * Test behaviour that registers a player with the server, keeps the returned auth token and player
 * id, and then asks ServerAPI to download progress.
 */
using UnityEngine;

	public class ServerTests : MonoBehaviour
	{
		private string authToken;
		private string playerId;

		private delegate void OnPlayerLoaded();

		void Start () {
			// Start always registers, so each run creates a new player instead of reusing the
			// credentials saved in PlayerPrefs.
			this.RegisterPlayer (() => 
			{
				ServerAPI.DownloadProgress(null);
			});
		}

		private void LoadPlayerFromSaveFile()
		{

		}

		/// <summary>
		/// Loads the player.
		/// </summary>
		private void LoadPlayer(OnPlayerLoaded onPlayerLoaded = null)
		{
			this.authToken = PlayerPrefs.GetString ("auth_token");
			this.playerId = PlayerPrefs.GetString ("player_id");

			// If there's no auth token or player id saved yet, create the player
			if (string.IsNullOrEmpty(this.authToken) || string.IsNullOrEmpty(this.playerId))
			{
				this.RegisterPlayer (onPlayerLoaded);
			}
			else
			{
				ServerAPI.Init( "no_ad_id", this.playerId, this.authToken );

				if (onPlayerLoaded != null)
				{
					onPlayerLoaded ();
				}
			}
		}

		/// <summary>
		/// Registers the player for the first time.
		/// </summary>
		private void RegisterPlayer(OnPlayerLoaded onPlayerLoaded = null)
		{
			// The register request is made with an empty player id and token.
			ServerAPI.Init( "no_ad_id", string.Empty, string.Empty );

			ServerAPI.Register ((ServerResponse response) => 
			{
				// On failure nothing is saved and onPlayerLoaded never runs, so the download
				// started from Start does not happen.
				if (response.IsSuccess)
				{
					this.authToken = response.GetString ("auth_token", string.Empty);
					this.playerId = response.GetString ("player_id", string.Empty);

					PlayerPrefs.SetString ("auth_token", this.authToken );
					PlayerPrefs.SetString ("player_id", this.playerId );

					// ServerAPI is re-initialised with the new id and token before the callback
					// runs.
					ServerAPI.Init( "no_ad_id", this.playerId, this.authToken );

					if (onPlayerLoaded != null)
					{
						onPlayerLoaded ();
					}
				}
			});
		}
	}
