/*
 * Fills the menu's text labels from language keys. Awake publishes the component through the
 * static instance, and Start calls ApplyLanguage once; ApplyLanguage is public, so it can run
 * again to rewrite the eleven labels, each from one fixed key. warningLabel is left alone here.
 */
using UnityEngine;

public class MenuSceneLanguageManager : MonoBehaviour
{
	/// <summary>
	/// The last manager to wake wins: a later one replaces an earlier one, and nothing clears the
	/// field when this one is destroyed.
	/// </summary>
	public static MenuSceneLanguageManager instance = null;

	// The menu texts, each filled from the language key in ApplyLanguage.
	public UILabel startLabel;
	public UILabel aboutTitleLabel;
	public UILabel aboutTextLabel;
	public UILabel settingsTitleLabel;
	public UILabel soundLabel;
	public UILabel musicLabel;
	public UILabel shopTitleLabel;
	public UILabel shopDescriptionLabel;
	public UILabel buyLabel;
	public UILabel restoreLabel;
	public UILabel warningTitleLabel;
	// Filled by the warnings themselves when the warning panel opens.
	public UILabel warningLabel;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		ApplyLanguage();
	}

	public void ApplyLanguage()
	{
		startLabel.text = Languages.GetValueOf("Start");
		aboutTitleLabel.text = Languages.GetValueOf("About");
		aboutTextLabel.text = Languages.GetValueOf("AboutText");
		settingsTitleLabel.text = Languages.GetValueOf("Settings");
		soundLabel.text = Languages.GetValueOf("Sound");
		musicLabel.text = Languages.GetValueOf("Music");
		shopTitleLabel.text = Languages.GetValueOf("Shop");
		shopDescriptionLabel.text = Languages.GetValueOf("ShopDescription");
		buyLabel.text = Languages.GetValueOf("Buy");
		restoreLabel.text = Languages.GetValueOf("Restore");
		warningTitleLabel.text = Languages.GetValueOf("Warning");
	}
}
