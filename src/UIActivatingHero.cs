/*
 * Runs the hero activation screen: a scan line sweeps the camera view while QR codes arrive
 * through a static scanner event. A scanned code is reduced to an activation code and sent with
 * the hero's id to request a token. The returned data is checked against the account before the
 * token is confirmed. On confirmation the data is saved, the account reloaded and, two seconds
 * later, the hero model shown. Any error hides the progress dialog and raises an alert, and
 * dismissing the alert re-enables scanning. heroToActivate must be set before this screen starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using Fancy;
using SoltaRen;

public class UIActivatingHero : MonoBehaviour
{
	private const float deltaY = 460;
	private const float ySpeed = 160; // per second
	private const float kDuration = 1.5f;

	internal static SoltaRen.HeroInfo heroToActivate;

	public GameObject scanPanel;
	public CameraCodeScanner cameraScanner;
	public GameObject activationDialog;
	public Text dialogText;
	public Object dialogPrefab;
	public GameObject getHeroPanel;
	public Transform heroRoot;
	public Image heroName;

	public RectTransform scanlineRT;

	private float maxY;
	private float minY;
	private float currentY;

	private ActivationAPI api;
	private string activationData;

	private bool activated = false;
	private bool isReadyToHandleCode = true;

	void Start()
	{
		// The sweep runs from 230 down to -230 in anchored units.
		maxY = 230;
		minY = -maxY;
		ResetScanline();

		api = GetComponent<ActivationAPI>();
		api.tokenDelegate = GetTokenDidFinish;
		api.activationDelegate = ActivationDidFinish;

		CameraCodeScanner.ScannedQRCode += CameraDidScanQRCode;
		cameraScanner.StartScanning();

		this.scanPanel.SetActive(true);
		this.activationDialog.SetActive(false);
		this.getHeroPanel.SetActive(false);
	}

	void OnDestroy()
	{
		if (cameraScanner)
		{
			cameraScanner.StopScanning();
		}
		CameraCodeScanner.ScannedQRCode -= CameraDidScanQRCode;
	}

	void ResetScanline()
	{
		currentY = maxY;
		scanlineRT.anchoredPosition = new Vector2(0, currentY);
	}

	void Update()
	{
		// At 160 units per second, one 460-unit sweep takes about 2.9 seconds before the line
		// jumps back to the top.
		currentY -= ySpeed * Time.deltaTime;
		if (currentY < minY)
		{
			currentY = maxY;
		}
		scanlineRT.anchoredPosition = new Vector2(0, currentY);
	}

	public void BackButtonPressed()
	{
		GameStateCtrl.instance.ShowMyHeroes();
	}

	public void ConfirmButtonPressed()
	{
		GameStateCtrl.instance.ShowMyHeroes();
	}

	private void CameraDidScanQRCode(string code)
	{
		// After a successful activation, and for empty scans, further codes are ignored.
		if (activated || string.IsNullOrEmpty(code))
		{
			return;
		}

		// The flag stays false until the error alert is dismissed, so one code is handled at a
		// time while the camera keeps scanning.
		if (isReadyToHandleCode)
		{
			Debug.Log("Start handling code");
			isReadyToHandleCode = false;

			scanlineRT.gameObject.SetActive(false);
			this.activationDialog.SetActive(true);

			if (heroToActivate != null)
			{
				bool directCode = false;
				string validCode = null;
				// Codes starting with http are treated as links and parsed for a code parameter;
				// any other text is sent unchanged with directCode set.
				if (code.StartsWith("http"))
				{
					validCode = GetValidCode(code);
				}
				else
				{
					directCode = true;
					validCode = code;
				}

				if (validCode != null)
				{
					Debug.Log("Valid code found");
					api.GetActivationTokenWithQRCode(validCode, heroToActivate.heroID, directCode);
				}
				else
				{
					Debug.LogWarning("No valid code found!");
					ShowErrorInDialog("不是可用的激活码");
				}
			}
		}
	}

	private void GetTokenDidFinish(FNError error, string data, string token)
	{
		if (error != null)
		{
			Debug.LogError("Get token error: " + error.errorContent);
			ShowErrorInDialog(error.errorContent);
		}
		else
		{
			// The data is kept only if the account says it fits this hero; it is saved later, in
			// ActivationDidFinish.
			bool dataValid = Account.instance.IsActivationContentValid(heroToActivate.heroID, data);
			if (dataValid)
			{
				Debug.Log("Activation data is valid");
				activationData = data;
				api.ConfirmActivationWithToken(token);
			}
			else
			{
				Debug.LogError("Activation data is NOT valid!");
				ShowErrorInDialog("激活数据出错了，请重试");
			}
		}
	}

	private void ActivationDidFinish(FNError error)
	{
		if (error != null)
		{
			Debug.LogError("Activation error: " + error.errorContent);
			ShowErrorInDialog(error.errorContent);
		}
		else
		{
			// Saving or reloading can throw; the error is then shown, and activated stays false so
			// scanning can resume after dismissal.
			try {
				Account.instance.SaveActivationWithContent(heroToActivate.heroID, activationData);
				Account.instance.Reload();

				activated = true;
				Debug.Log("Activation did finish");
				StartCoroutine(ScheduleShowingGetHeroView());
			}
			catch (System.Exception ex) {
				Debug.LogError(ex);
				ShowErrorInDialog("保存激活信息出错了，请重试");
			}
		}
	}

	private void ShowErrorInDialog(string error)
	{		
		activationDialog.SetActive(false);
		if (dialogPrefab != null) {
			DialogAlert.Show(dialogPrefab, "出错了", error, OnDialogDismiss);
		}
	}

	public void OnDialogDismiss()
	{
		// Reopens handling for the next scan and restarts the sweep from the top.
		isReadyToHandleCode = true;
		ResetScanline();
		scanlineRT.gameObject.SetActive(true);
	}

	private IEnumerator ScheduleShowingGetHeroView()
	{
		if (dialogText)
		{
			dialogText.text = "激活成功";
		}
		// The success text stays visible for two seconds before the scanner stops and the hero
		// panel opens.
		yield return new WaitForSeconds(2f);
		if (cameraScanner)
		{
			cameraScanner.StopScanning();
		}

		scanPanel.SetActive(false);
		LoadHeroInView ();
		getHeroPanel.SetActive(true);
	}

	private string GetValidCode(string fullCode)
	{
		// Only a link with some text before '?' qualifies.
		int startPos = fullCode.IndexOf("?");
		if (startPos > 0)
		{
			string paramString = fullCode.Substring(startPos + 1);
			int codePos = paramString.IndexOf("code=");
			if (codePos >= 0)
			{
				// Only a query with no '&' is accepted: 'code=AB12' yields 'AB12', while
				// 'code=AB12&v=1' yields null.
				int endPos = paramString.IndexOf("&");
				if (endPos < 0)
				{
					return paramString.Substring(codePos + 5);
				}
			}
		}
		return null;
	}

	private void LoadHeroInView(){
		if (heroRoot)
		{
			GameObject modelPrefab = HeroResources.ModelPrefab(heroToActivate.heroID);
			if (modelPrefab)
			{
				// Shows the model as an offline room display with a random sound and animation,
				// then places it under heroRoot with zero local position and rotation and unit
				// scale.
				GameObject heroMeta = Instantiate(modelPrefab);
				if (heroMeta) {
					heroMeta.GetComponent<Player>().RoomShow(true);
					heroMeta.GetComponent<ActorCombat>().PlayRandomSound();
					heroMeta.GetComponent<StateController>().RandomAnimationOffline();
					Transform t = heroMeta.transform;
					t.SetParent(heroRoot, false);
					t.localPosition = Vector3.zero;
					t.localEulerAngles = Vector3.zero;
					t.localScale = Vector3.one;
					
					//disable camera sync component
					SyncTransform sync = heroMeta.GetComponent<SyncTransform>();
					if (sync)
					{
						sync.enabled = false;
					}
				}
			}
		}
		
		// hero name
		if (heroName)
		{
			heroName.sprite = HeroResources.NameSprite(heroToActivate.heroID);
		}
	}
}
