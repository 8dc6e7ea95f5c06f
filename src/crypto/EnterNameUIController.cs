using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Crypto{

public class EnterNameUIController : MonoBehaviour {

	private static string gamePublicKey = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAio6gJMr3Q8oxetBVn8yi+qlJ6iQXv2wLPxu8JuCF3jjBoIpRNeq02IqM2kbUmdoeXv8k8RfMpOQbNLJWC1gPwwbQm97ulpWfCK/rZ4Epxn5nlCCUpjMB1our1GrLmh/mfhcziWFdA3BclWnYsKYaBqJUiWn4qvyXboo4KPce0pfnd3lb1HFLT1PNyKeWCXLK0XUT0oP5D+vpOAzMG8JHc8IaBTgdtR+BsQD3R8hxTd/qRVBOOGQRZD1gvK6DOPJzvC3dU1N0heardKOHYxLVFnmM9G/943fI12iMWQ7heCI9F++gTgKxf7ZFRn0iMdwqij/rjkfahbkM6JKhJzJCxwIDAQAB";

	public InputField NameField;
	public Button OKbutton;

	private Pkcs1Encoding engine = new Pkcs1Encoding(new RsaEngine());

	void Start () {
	}
	private AsymmetricCipherKeyPair clientKeys;
	private AsymmetricKeyParameter gameKey;
	/// <summary>
	/// RSA helper.
	/// Used Libraries: BouncyCastle
	/// Purpose:
	/// 1. Reads the game's public key from the given base64 string.
	/// 2. Generates the client's public and private key pair.
	/// </summary>
	/// <param name="gamePublicKey"> Base64-encoded game public key. </param>
	public void RSAHelper(string gamePublicKey) {
		/* Convert from base64 to asymmetric key. */
		gameKey = PublicKeyFactory.CreateKey (Convert.FromBase64String (gamePublicKey));

		/* Generate a key pair of 1024 bits length. */
		RsaKeyPairGenerator genKeys = new RsaKeyPairGenerator ();
		genKeys.Init (new KeyGenerationParameters(new SecureRandom(), 1024));
		clientKeys = genKeys.GenerateKeyPair ();
	}

	/// <summary>
	/// Encrypts the client public key with the game public key.
	/// </summary>
	/// <returns>Encrypted client public key, base64 encoded.</returns>
	public string EncryptClientPublicKey() {
		string clientPublicKeyStringBase64;
		
		byte[] finalResult;

		SubjectPublicKeyInfo asn1pub = SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(clientKeys.Public);
		clientPublicKeyStringBase64 = Convert.ToBase64String (asn1pub.GetDerEncoded ());
		
		var bytes = Encoding.UTF8.GetBytes(clientPublicKeyStringBase64);

		// The payload is the UTF-8 bytes of the base64 text rather than the raw DER, so the
		// receiver must base64-decode it after decrypting.
		finalResult = Process (bytes, 0, bytes.Length, gameKey);

		return Convert.ToBase64String(finalResult);
	}

	/// <summary>
	/// Decrypts the player token with the client private key and re-encrypts it with the game public key.
	/// </summary>
	/// <returns>The re-encrypted player token.</returns>
	public string ReEncryptPlayerToken(string token) {
		// RSAHelper must have run first, or clientKeys and gameKey are still null.
		var decodedToken = Convert.FromBase64String (token);
		// decrypt the token using the client keys (private to decrypt)
		var firstResult = Process (decodedToken, 0, decodedToken.Length, clientKeys.Private);
		// re-encrypt using the game public key
		var secondResult = Process(firstResult, 0, firstResult.Length, gameKey);
		return Convert.ToBase64String(secondResult);
	}

	private byte[] Process(byte[] buffer, int start, int length, AsymmetricKeyParameter key)
	{
		// A public key puts the shared engine in encrypt mode and a private key puts it in decrypt
		// mode. It is re-initialised on every call because the same engine serves both directions.
		engine.Init (!key.IsPrivate, key);
		var enc = new List<byte>();
		
		//stream bytes into array by the rsa chunk sizes
		int end = start + length;
		// The block size depends on the mode and the key. For a 1024-bit key it is 117 bytes when
		// encrypting (128 minus 11 bytes of PKCS#1 padding) and 128 bytes when decrypting.
		int rsaBlockSize = engine.GetInputBlockSize();
		for (int i = start; i < end; i += rsaBlockSize)
		{
			// The last chunk may be shorter. For example, 300 bytes at 117 per block go in as 117,
			// 117 and 66. Each encrypted chunk comes out a full key length, and the outputs are
			// simply concatenated.
			enc.AddRange(engine.ProcessBlock(buffer, i, Math.Min(rsaBlockSize, end - i)));
		}
		
		return enc.ToArray();
	}

	public void MainEncrypt() {
		byte[] result;
		
		var gameKey = base64ToRsaParameters (gamePublicKey);

		var csp = new RSACryptoServiceProvider ();
		
		csp.ImportParameters (gameKey);

		// false selects PKCS#1 v1.5 padding, the same padding that Pkcs1Encoding applies in
		// Process.
		result = csp.Encrypt(Encoding.UTF8.GetBytes(clientPublicKey), false);
		var finalResultStr = Convert.ToBase64String(result);
	}

	/// <summary>
	/// Convert the base64 game public key to RSA parameters.
	/// </summary>
	/// <returns>The RSA parameters.</returns>
	/// <param name="cryptoKey">Base64 key.</param>
	private static RSAParameters base64ToRsaParameters(string cryptoKey) {
		
		var base64DecodedKeys = Convert.FromBase64String(gamePublicKey); // -> convert to byte array

		var parameters = PublicKeyFactory.CreateKey (base64DecodedKeys);

		RsaKeyParameters rsaKeyParameters = (RsaKeyParameters)parameters;
		
		RSAParameters rsaParameters = new RSAParameters {
			
			Modulus = rsaKeyParameters.Modulus.ToByteArrayUnsigned(),
			
			Exponent = rsaKeyParameters.Exponent.ToByteArrayUnsigned()
			
		};

		return rsaParameters;

	}
	
	void Update () {
	
	}

	void OnEnable() 
	{
		if (GlobalVars.Instance.FIRETV)
			StartCoroutine(SelectOKButtonLater());
	}

	IEnumerator SelectOKButtonLater()
	{
		// Selection waits one frame. Clearing it first makes the next call count as a change even
		// when the same object was already selected.
		yield return null;
		EventSystem.current.SetSelectedGameObject(null);
		EventSystem.current.SetSelectedGameObject(OKbutton.gameObject);
	}

	IEnumerator SelectNamefieldLater()
	{
		yield return null;
		EventSystem.current.SetSelectedGameObject(null);
		EventSystem.current.SetSelectedGameObject(NameField.gameObject);
	}

	private string myName;

	private static string clientPublicKey = "<players_generated_1024_pkcs8_here>";
	public void OKPressed()
	{
		myName = NameField.text;


		bool valid = false;

		// A name is valid only if some character is not a space. An empty name refocuses the
		// field, while an all-space name just returns.
		if (myName == string.Empty)
		{
			valid = false;
			StartCoroutine(SelectNamefieldLater());
		}
		else
		{
			char[] chars = myName.ToCharArray();
			for (int i = 0;i < chars.Length;++i)
			{
				if (chars[i] != ' ')
				{
					valid = true;
				}
			}
		}

		if (valid == false)
			return;

		// The registered name comes from the first four characters of UserGUID, not from the typed
		// text. Substring throws if the GUID is shorter than four characters.
		string name = "Player" + GlobalVars.Instance.UserGUID.Substring(0,4);
		GlobalVars.Instance.PlayerName = name;
        Crypto.GameOnController.Instance.RegisterPlayer(name, RegisterCallback);
	}

	void RegisterCallback(bool success, string error)
	{
        if (success)
        {
			GlobalVars.Instance.SavePlayerName(myName);
			// Each step runs only after the previous callback reports success: register, then
			// auth, then the tournament list.
			Crypto.GameOnController.Instance.AuthPlayer(AuthCallback);
        }
		else
		{
			GlobalVars.Instance.PlayerName = string.Empty;
		}
	}

    void AuthCallback(bool success, string error)
    {
        if (success)
        {
            Crypto.GameOnController.Instance.PreloadUnclaimedMatches();

			Crypto.GameOnController.Instance.LoadTournamentList(TourneyListCallback);
        }
    }

	void TourneyListCallback(bool success, string error)
	{
		if (success)
		{
			GlobalVars.Instance.PopUpNoticeVersion = GlobalVars.Instance.CurrentTournamentID;

			// Save writes the value to disk so it persists across restarts.
			PlayerPrefs.SetString("PopUpNoticeVersion", GlobalVars.Instance.PopUpNoticeVersion);
			PlayerPrefs.Save();
		}
	}

	
}

}
