/*
 * Shows an Android loading screen that checks for the app's main expansion (OBB) file. If the file
 * is there, it moves on to the next scene; if not, it offers a button to fetch it. Each OnGUI pass
 * re-reads the expansion paths from GooglePlayDownloader and uses them, plus a few flags, to
 * choose what to draw. The button starts one of two coroutines, chosen by m_bGooglePlayBuild. One
 * asks GooglePlayDownloader to fetch the file and polls for it; the other downloads it over HTTP
 * with WWW and writes it into the expansion folder. GetText supplies every caption.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class DownloadObbExample : MonoBehaviour
{
    /// <summary>
    /// Scene name passed to Application.LoadLevel once the main OBB file is available.
    /// </summary>
    private const string m_strNextScene = "Game";
    /// <summary>
    /// HTTP request for the non-store build. It is created when the download button is pressed,
    /// polled by SolroniaServerLoadLevel and read by OnGUI for progress, so it must be assigned
    /// before m_bDownloadingFromSolroniaServer becomes true.
    /// </summary>
    private WWW m_wwwSolronia;
    private string m_strExpPath;
    private string m_strExpFilename;
    /// <summary>
    /// Set by GooglePlayLoadLevel before it loads the file, so that one run goes through the load
    /// step at most once. Each press of the download button resets it to false.
    /// </summary>
    private bool m_bDownloadStarted = false;
	private NetworkReachability m_eNetworkReachability;
	/// <summary>
	/// True while the HTTP download runs, and left true after a successful write. OnGUI then shows
	/// the restart screen instead of loading the next scene.
	/// </summary>
	private bool m_bDownloadingFromSolroniaServer = false;
	/// <summary>
	/// True from the start of GooglePlayLoadLevel until the file loads successfully; while set, the
	/// download button is hidden.
	/// </summary>
	private bool m_bDownloadingFromGoogleServer = false;
	/// <summary>
	/// Stops SolroniaServerLoadLevel from writing the file more than once for the life of this
	/// component.
	/// </summary>
	private bool m_bExpansionFilePrepared = false;

	/// <summary>
	/// Chooses the fetch path: true uses GooglePlayDownloader.FetchOBB, false uses a WWW download
	/// from m_strSolroniaServerURL.
	/// </summary>
	private bool m_bGooglePlayBuild = true;
    /// <summary>
    /// Base address; the expansion file name is appended to it to form the request URL.
    /// </summary>
    private string m_strSolroniaServerURL = "https://203.0.113.20/downloads/obb/";

    //for GetText()
    private const int constStringId_Empty = 0;
    /// <summary>
    /// Keys for GetText's switch. The value 0 (constStringId_Empty) also doubles as a font size, a
    /// scene index, a cache version and a substring start elsewhere in this class.
    /// </summary>
    private const int constStringId_Loading = 1;
    private const int constStringId_NotAvailable = 2;
	private const int constStringId_GameTitle = 3;
	private const int constStringId_WifiWarning = 4;
	private const int constStringId_DownloadProgress = 5;
	private const int constStringId_DownloadFinish = 6;
	private const int constStringId_RestartRequired = 7;
	private const int constStringId_DownloadButton = 8;
	private const int constStringId_QuitButton = 9;
    private const int constStringId_CancelButton = 10;
    private const int constStringId_DownloadStarted = 11;
    private const int constStringId_ObbName = 12;

    /// <summary>
    /// Unity can call this several times per frame, so the checks below rerun every call, and scene
    /// loads or coroutine starts happen only on a button press or a found file.
    /// </summary>
    void OnGUI()
    {
		m_eNetworkReachability = Application.internetReachability;

		// Off Android, only a notice is drawn and nothing else runs.
		if (!GooglePlayDownloader.RunningOnAndroid())
		{
			GUI.Label(new Rect(10, 10, Screen.width - 10, 20), "Use GooglePlayDownloader only on Android device!");
			return;
		}

		// A null expansion path stops the screen at an error label.
		m_strExpPath = GooglePlayDownloader.GetExpansionFilePath();
		if (m_strExpPath == null)
		{
			GUI.Label(new Rect(10, 10, Screen.width - 10, 20), "External storage is not available!");
			return;
		}
		else
		{
			// A null strMainPath means no main OBB file was found; this choice drives the rest of
			// the method.
			string strMainPath = GooglePlayDownloader.GetMainOBBPath(m_strExpPath);
			m_strExpFilename = GooglePlayDownloader.GetExpansionFileName();

			// The header reads, for example, "Loading..." followed by the expansion file name when
			// the file exists, or by "not available" when it is missing.
			GUI.Label(new Rect(10, 10, Screen.width - 10, 30), GetText(constStringId_Loading, 16) + (strMainPath == null ? GetText(constStringId_NotAvailable, 16) : GetText(constStringId_ObbName, 16)));

			if (strMainPath != null)
			{
				bool bFileFound = true;
				// In the non-store build, a file that exists because the HTTP download wrote it
				// gives a restart prompt with a quit button instead of a scene load.
				if (!m_bGooglePlayBuild && m_bDownloadingFromSolroniaServer)
				{
					// Stop looking for expansion file, since it has been downloaded from the download server.
					bFileFound = false;

					GL.Clear(false, true, new Color(108f / 255f, 178f / 255f, 181f / 255f, 0f));
                    GUI.Label(new Rect(10, 25, Screen.width - 10, 60), GetText(constStringId_GameTitle, 26));
                    GUI.Label(new Rect(20, 80, Screen.width - 10, 60), GetText(constStringId_RestartRequired, 22));

					if (GUI.Button(new Rect(20, 140, 240, 100), GetText(constStringId_QuitButton, 16)))
					{
						Application.Quit();
					}
				}

				// Otherwise a found file loads the next scene at once.
				if (bFileFound)
				{
					Debug.Log("PL: OnGUI(): " + strMainPath + " is found on the device, loading next scene -> " + m_strNextScene);
					Application.LoadLevel(m_strNextScene);
				}
			}
			else
			{
				// Missing file: clears the color buffer to a fixed background color and draws the
				// title before the download UI.
				GL.Clear(false, true, new Color(108f / 255f, 178f / 255f, 181f / 255f, 0f));
				GUI.Label(new Rect(10, 25, Screen.width - 10, 60), GetText(constStringId_GameTitle, 26));

				// Progress and the cancel button appear only for the HTTP path; the store path
				// shows no progress here.
				if (m_bDownloadingFromSolroniaServer)
				{
					if (!m_wwwSolronia.isDone)
					{
						int iDownloadBarPercentage = (int) (100 * m_wwwSolronia.progress);
						string strDownloadBarPercentage = "<size=18>" + iDownloadBarPercentage.ToString() + "% ...</size>";
						GUI.Label(new Rect(10, Screen.height - 140, Screen.width - 10, 40), GetText(constStringId_DownloadProgress, 18) + strDownloadBarPercentage);
						GUI.Label(new Rect(10, 70, Screen.width - 10, 60), GetText(constStringId_DownloadStarted, 20));

						// The cancel caption is requested with size 0, so GetText returns it
						// without a size tag.
						if (GUI.Button(new Rect(10, 120, 320, 100), GetText(constStringId_CancelButton, constStringId_Empty)))
						{
							m_bDownloadStarted = false;
							m_bDownloadingFromSolroniaServer = false;
							m_wwwSolronia.Dispose();
							StopCoroutine("SolroniaServerLoadLevel");
							// Resets the flags, disposes the request and stops the coroutine by
							// name, then loads the scene at build index 0.
							Application.LoadLevel(constStringId_Empty);
						}
					}
					else
					{
						GUI.Label(new Rect(10, Screen.height - 140, Screen.width - 10, 40), GetText(constStringId_DownloadProgress, 18) + GetText(constStringId_DownloadFinish, 18));
					}
				}

				// Drawn on every missing-file frame, whichever path is active.
				GUI.Label(new Rect(10, Screen.height - 80, Screen.width - 10, 60), GetText(constStringId_WifiWarning, 18));
				GUI.backgroundColor = Color.blue;

				// Hides the download button while the fetch for the active build type is running,
				// using that path's own flag.
				bool bCanFetchOBB = true;
				if (!m_bGooglePlayBuild)
				{
					if (m_bDownloadingFromSolroniaServer)
						bCanFetchOBB = false;
				}
				else
				{
					if (m_bDownloadingFromGoogleServer)
						bCanFetchOBB = false;
				}

				// GUI.Button returns true only on the frame it is clicked, so a fetch starts once
				// per click.
				if (bCanFetchOBB && GUI.Button(new Rect(10, 120, 320, 100), GetText(constStringId_DownloadButton, constStringId_Empty)))
				{
					m_bDownloadStarted = false;
					if (m_bGooglePlayBuild)
					{
						Debug.Log("PL: OnGUI(): OBB not found on the device, fetching it from Google Server...");
						GooglePlayDownloader.FetchOBB();
						StartCoroutine(GooglePlayLoadLevel());
					}
					else
					{
						Debug.Log("PL: OnGUI(): OBB not found on the device, fetching it from Solronia Server...");
						// The request begins as soon as it is constructed; the coroutine only
						// waits on it.
						m_wwwSolronia = new WWW(m_strSolroniaServerURL + m_strExpFilename);
						Debug.Log("PL: OnGUI(): Download URL = " + m_wwwSolronia.url);

						StartCoroutine(SolroniaServerLoadLevel());
					}
				}
			}
		}
	}

	/// <summary>
	/// Polls every half second until GooglePlayDownloader reports a main OBB path. It then loads
	/// that local file through WWW and switches to the next scene on success. On an error it only
	/// logs, and m_bDownloadingFromGoogleServer stays true.
	/// </summary>
	protected IEnumerator GooglePlayLoadLevel()
	{
		string strMainPath = null;

		m_bDownloadingFromGoogleServer = true;
        m_strExpPath = GooglePlayDownloader.GetExpansionFilePath();
        // The loop waits before the first check, so it runs at least once, and it never ends while
        // the path stays null.
        do
        {
            yield return new WaitForSeconds(.5f);
            strMainPath = GooglePlayDownloader.GetMainOBBPath(m_strExpPath);
            Debug.Log("PL: GooglePlayLoadLevel(): m_strExpPath = " + m_strExpPath + " and strMainPath is NULL at this point.");
        } while (strMainPath == null);

        // Guards against a second concurrent run also loading the file, since only a button press
        // clears the flag.
        if (!m_bDownloadStarted)
        {
            m_bDownloadStarted = true;

            string uri = "file://" + strMainPath;
            Debug.Log("PL: GooglePlayLoadLevel(): uri = " + uri);

            WWW www = WWW.LoadFromCacheOrDownload(uri, constStringId_Empty);
            yield return www;

            if (www.error != null)
            {
                Debug.Log("PL: GooglePlayLoadLevel(): wwww error " + www.error);
            }
            else
            {
                Debug.Log("PL: GooglePlayLoadLevel(): OBB is downloaded and loaded, loading next scene -> " + m_strNextScene);
				m_bDownloadingFromGoogleServer = false;
                Application.LoadLevel(m_strNextScene);
            }
        }
    }

    /// <summary>
    /// Waits for m_wwwSolronia to finish, checking every half second. On an error it clears the
    /// download flag and stops, so OnGUI offers the button again. On success it creates the OBB
    /// folder and writes the downloaded bytes to the main OBB path.
    /// </summary>
    protected IEnumerator SolroniaServerLoadLevel()
    {
		string strMainPath = null;
		// The flag is set inside the loop, after the first wait.
		do
		{
			yield return new WaitForSeconds(0.5f);
			m_bDownloadingFromSolroniaServer = true;
		} while (!m_wwwSolronia.isDone);

		// A null or empty error string counts as success.
		if (!string.IsNullOrEmpty(m_wwwSolronia.error))
		{
			Debug.Log("PL: SolroniaServerLoadLevel(): Download error " + m_wwwSolronia.error);
			m_bDownloadingFromSolroniaServer = false;
			yield break;
		}

		// The write happens at most once per component.
		if (!m_bExpansionFilePrepared)
		{
			m_strExpPath = GooglePlayDownloader.GetExpansionFilePath();
			strMainPath = GooglePlayDownloader.GetMainOBBPathNoExistCheck(m_strExpPath);

			// create the obb directory if it doesn't exist
			if (!string.IsNullOrEmpty(strMainPath))
			{
				// Strips the last m_strExpFilename.Length characters to leave the folder; for a
				// 40-character path and a 12-character name, the first 28 characters are kept.
				strMainPath = strMainPath.Substring(constStringId_Empty, strMainPath.Length - m_strExpFilename.Length);
				Debug.Log("PL: SolroniaServerLoadLevel(): Creating directory - " + strMainPath);
				// Directory.CreateDirectory also succeeds when the folder already exists; a failed
				// Exists check is only logged.
				DirectoryInfo dirInfo = Directory.CreateDirectory(strMainPath);
				if (!dirInfo.Exists)
				{
					Debug.Log("PL: SolroniaServerLoadLevel(): Failed to create directory - !" + strMainPath);
				}
			}

			// The path is fetched again because strMainPath was overwritten with the folder above.
			byte[] obb = m_wwwSolronia.bytes;
			strMainPath = GooglePlayDownloader.GetMainOBBPathNoExistCheck(m_strExpPath);
			if (strMainPath != null)
			{
				Debug.Log("PL: SolroniaServerLoadLevel(): Writing data to " + strMainPath);
				// File.WriteAllBytes creates or overwrites the file; a null path skips the write.
				File.WriteAllBytes(strMainPath, obb);
				Debug.Log("PL: SolroniaServerLoadLevel(): Number of bytes writen = " + m_wwwSolronia.bytesDownloaded);
			}
			
			Debug.Log("PL: SolroniaServerLoadLevel(): Expansion file is downloaded sucessfully.");
			// The download flag stays true, so OnGUI will show the restart screen once the file is
			// found.
			m_bExpansionFilePrepared = true;
		}
	}

	/// <summary>
	/// Maps a caption key to text, then wraps it in a size tag when iFontSize is positive. For
	/// example, key 1 with size 16 on an English-language system gives
	/// "&lt;size=16&gt;Loading...&lt;/size&gt;". An unknown key gives an empty string because there
	/// is no default case.
	/// </summary>
	private string GetText(int iStringId, int iFontSize)
	{
        string localizedText = string.Empty;

		switch (iStringId)
		{
		case constStringId_Empty:
			localizedText = string.Empty;
			break;
		case constStringId_Loading:
			// Localized captions use French, German, Italian or Spanish when the system language
			// matches, and English for every other language.
			switch (Application.systemLanguage)
			{
				
			case SystemLanguage.French:
				localizedText = "Chargement...";
				break;
			case SystemLanguage.German:
				localizedText = "Laden...";
				break;
			case SystemLanguage.Italian:
				localizedText = "Caricando ...";
				break;
			case SystemLanguage.Spanish:
				localizedText = "Carga...";
				break;
			default:
				localizedText = "Loading...";
				break;
			}
			break;
		case constStringId_NotAvailable:
			switch (Application.systemLanguage)
			{
			case SystemLanguage.French:
				localizedText = "pas disponible";
				break;
			case SystemLanguage.German:
				localizedText = "nicht verfügbar";
				break;
			case SystemLanguage.Italian:
				localizedText = "non disponibile";
				break;
			case SystemLanguage.Spanish:
				localizedText = "no disponible";
				break;
			default:
				localizedText = "not available";
				break;
			}
			break;
		// The title and the OBB name below are not localized.
		case constStringId_GameTitle:
			localizedText = "Colin McRae Rally";
			break;
		case constStringId_WifiWarning:
			switch (Application.systemLanguage)
			{
			case SystemLanguage.French:
				localizedText = "Le fichier à télécharger pèse 180 Mo, nous vous conseillons, si vous disposez d’un accès Wifi, de basculer en Wifi";
				break;
			case SystemLanguage.German:
				localizedText = "Das Spiel muss 180 MB Spielinhalte herunterladen. Es wird empfohlen, WIFI-Verbindung verwenden.";
				break;
			case SystemLanguage.Italian:
				localizedText = "Il gioco ha bisogno di scaricare 180 MB di contenuti di gioco. Si consiglia di utilizzare la connessione WIFI.";
				break;
			case SystemLanguage.Spanish:
				localizedText = "El juego tiene que descargar 180 MB de contenido del juego. Se recomienda utilizar la conexión Wi-Fi.";
				break;
			default:
				localizedText = "The game needs to download 180 MB of game content. It's recommended to use WIFI connection.";
				break;
			}
			break;
		case constStringId_DownloadProgress:
			switch (Application.systemLanguage)
			{
			case SystemLanguage.French:
				localizedText = "Progression du téléchargement: ";
				break;
			case SystemLanguage.German:
				localizedText = "Herunterladen Fortschritt: ";
				break;
			case SystemLanguage.Italian:
				localizedText = "Scarica il progresso: ";
				break;
			case SystemLanguage.Spanish:
				localizedText = "Descarga el progreso: ";
				break;
			default:
				localizedText = "Download Progress: ";
				break;
			}
			break;
		case constStringId_DownloadFinish:
			switch (Application.systemLanguage)
			{
			case SystemLanguage.French:
				localizedText = "Fait ... S'il vous plaît attendez!";
				break;
			case SystemLanguage.German:
				localizedText = "Fertig ... Bitte warten!";
				break;
			case SystemLanguage.Italian:
				localizedText = "Fatto ... Attendere prego!";
				break;
			case SystemLanguage.Spanish:
				localizedText = "Hecho ... Por favor, espere!";
				break;
			default:
				localizedText = "Done ... Please wait!";
				break;
			}
			break;
		case constStringId_RestartRequired:
			switch (Application.systemLanguage)
			{
			case SystemLanguage.French:
				localizedText = "S'il vous plaît redémarrer jeu pour terminer l'installation.";
				break;
			case SystemLanguage.German:
				localizedText = "Bitte starten Spiel um die Installation abzuschließen.";
				break;
			case SystemLanguage.Italian:
				localizedText = "Si prega di riavviare il gioco per completare l'installazione.";
				break;
			case SystemLanguage.Spanish:
				localizedText = "Por favor, reinicie el juego para completar la instalación.";
				break;
			default:
				localizedText = "Please restart game to complete the install.";
				break;
			}
			break;
		case constStringId_DownloadButton:
			switch (Application.systemLanguage)
			{
			case SystemLanguage.French:
				localizedText = "Télécharger les données extra";
				break;
			case SystemLanguage.German:
				localizedText = "Extra Daten herunterladen";
				break;
			case SystemLanguage.Italian:
				localizedText = "Scarica dati Extra";
				break;
			case SystemLanguage.Spanish:
				localizedText = "Descarga Datos Extra";
				break;
			default:
				localizedText = "Download Extra Data";
				break;
			}
			break;
		case constStringId_QuitButton:
			switch (Application.systemLanguage)
			{
			case SystemLanguage.French:
				localizedText = "Quitter le jeu";
				break;
			case SystemLanguage.German:
				localizedText = "Spiel beenden";
				break;
			case SystemLanguage.Italian:
				localizedText = "Esci dal gioco";
				break;
			case SystemLanguage.Spanish:
				localizedText = "Salir del juego";
				break;
			default:
				localizedText = "Exit Game";
				break;
			}
			break;
        case constStringId_CancelButton:
            switch (Application.systemLanguage)
            {
                case SystemLanguage.French:
                    localizedText = "Annuler";
                    break;
                case SystemLanguage.German:
                    localizedText = "Stornieren";
                    break;
                case SystemLanguage.Italian:
                    localizedText = "Cancellare";
                    break;
                case SystemLanguage.Spanish:
                    localizedText = "Cancelar";
                    break;
                default:
                    localizedText = "Cancel";
                    break;
            }
            break;
        case constStringId_DownloadStarted:
            switch (Application.systemLanguage)
            {
                case SystemLanguage.French:
                    localizedText = "Téléchargement en cours. Veuillez patienter ou appuyer sur 'Annuler' pour l'interrompre.";
                    break;
                case SystemLanguage.German:
                    localizedText = "Herunterladen ... Bitte warten, oder drücken Sie auf 'Abbrechen' zu stoppen.";
                    break;
                case SystemLanguage.Italian:
                    localizedText = "Il download ... si prega di attendere o premere 'Annulla' per interrompere.";
                    break;
                case SystemLanguage.Spanish:
                    localizedText = "Descargando ... por favor espere o pulse 'Cancelar' para detener.";
                    break;
                default:
                    localizedText = "Downloading... please wait or press 'Cancel' to stop.";
                    break;
            }
            break;
        // Returns the expansion file name as reported by GooglePlayDownloader.
        case constStringId_ObbName:
            localizedText = GooglePlayDownloader.GetExpansionFileName();
            break;
        }

        // A size of 0 or less leaves the text unwrapped.
        if (iFontSize > 0)
        {
            localizedText = string.Format("<size={0}>{1}</size>", iFontSize, localizedText);
        }

        return localizedText;
    }
}
