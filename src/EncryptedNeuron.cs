using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace DeepThought
{
	/// <summary>
	/// Holds a string AES-encrypted, in memory and in its xml: &lt;EncryptedNeuron name="AES"
	/// data="..."/&gt;. The data attribute is the base64 cipher text that toXml writes; data that is
	/// not cipher text is taken as the plain string and encrypted. The key is the save data's
	/// encoding, not a secret.
	/// </summary>
	[ObjectFactory("EncryptedNeuron")]
	public class EncryptedNeuron : Neuron
	{
		private const string DATA_ATTRIBUTE = "data";

		private static readonly byte[] KEY = Encoding.ASCII.GetBytes("DeepThought.Save");
		private static readonly byte[] IV = Encoding.ASCII.GetBytes("Neuron.DataBlock");

		private string _data;

		public EncryptedNeuron(Neuron parent, CreationParameters parameters) : base(parent, parameters)
		{
			string data = parameters == null || parameters.element == null ? string.Empty : parameters.element.GetAttribute(DATA_ATTRIBUTE);
			if(tryDecrypt(data) != null)
			{
				_data = data;
			}
			else
			{
				setData(data);
			}
		}

		public string getData()
		{
			return tryDecrypt(_data);
		}

		public void setData(string data)
		{
			using(Aes aes = createAes())
			{
				byte[] plain = Encoding.UTF8.GetBytes(data ?? string.Empty);
				_data = Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
			}
		}

		protected override XmlElement writeXml(XmlDocument document)
		{
			XmlElement element = base.writeXml(document);
			element.SetAttribute(DATA_ATTRIBUTE, _data);
			return element;
		}

		/// <summary>
		/// Null when the text is not cipher text made with this key.
		/// </summary>
		private static string tryDecrypt(string data)
		{
			try
			{
				using(Aes aes = createAes())
				{
					byte[] cipher = Convert.FromBase64String(data);
					return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
				}
			}
			catch(FormatException)
			{
				return null;
			}
			catch(CryptographicException)
			{
				return null;
			}
		}

		private static Aes createAes()
		{
			Aes aes = Aes.Create();
			aes.Key = KEY;
			aes.IV = IV;
			return aes;
		}
	}
}
