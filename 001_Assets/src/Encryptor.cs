/*
 * Encrypts byte buffers with AES-CBC under a password-derived key, and writes data to files either
 * raw or GZip-compressed. EncryptByteToByte draws a new salt on every call and puts it in front of
 * the ciphertext. DecryptByteToByte reads that salt back from the first 16 bytes, so both
 * directions go through CreateAES and derive the same key and IV from the same password.
 * DecryptToByte reads a file and decrypts it.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;

// ========================================================================== //
//  데이터 파일 암호화 / 압축 저장
//  암호문 형식 : [salt 16 byte][AES-256-CBC(PKCS7) 본문]
//               key(32)+iv(16) = PBKDF2-SHA256(password, salt, 1000 회)
//  TM_JSONCtrl 은 파일 이름을 password 로 쓴다 (차트, 영수증 등)
// ========================================================================== //
public static class Encryptor
{
	private const int	m_iSaltSize		= 16;
	private const int	m_iKeySize		= 32;
	private const int	m_iIVSize		= 16;
	private const int	m_iIteration	= 1000;

	// ---------------------------------------------------------------------- //
	public static byte[] EncryptByteToByte(byte[] vData, string strPassword)
	{
		// A new salt per call means the same data and password give different output each time, so
		// decryption must read the stored salt.
		byte[] vSalt = RandomNumberGenerator.GetBytes(m_iSaltSize);

		using (Aes vAES = CreateAES(strPassword, vSalt))
		using (ICryptoTransform vCrypt = vAES.CreateEncryptor())
		{
			// Null input encrypts as empty. PKCS7 still adds a full 16-byte padding block, so
			// empty input yields 16+16 = 32 bytes, and 20 bytes yield 16+32 = 48.
			byte[] vBody = vCrypt.TransformFinalBlock(vData ?? new byte[0], 0, vData == null ? 0 : vData.Length);
			byte[] vResult = new byte[m_iSaltSize + vBody.Length];

			Buffer.BlockCopy(vSalt, 0, vResult, 0, m_iSaltSize);
			Buffer.BlockCopy(vBody, 0, vResult, m_iSaltSize, vBody.Length);
			return vResult;
		}
	}

	// ---------------------------------------------------------------------- //
	public static byte[] DecryptByteToByte(byte[] vData, string strPassword)
	{
		// Input of 16 bytes or fewer has no body and returns an empty array instead of throwing. A
		// wrong password can still throw on the padding check below.
		if (vData == null || vData.Length <= m_iSaltSize)
			return new byte[0];

		byte[] vSalt = new byte[m_iSaltSize];
		Buffer.BlockCopy(vData, 0, vSalt, 0, m_iSaltSize);

		using (Aes vAES = CreateAES(strPassword, vSalt))
		using (ICryptoTransform vCrypt = vAES.CreateDecryptor())
		{
			// Decrypts only the bytes after the salt and strips the padding.
			return vCrypt.TransformFinalBlock(vData, m_iSaltSize, vData.Length - m_iSaltSize);
		}
	}

	// ---------------------------------------------------------------------- //
	public static byte[] DecryptToByte(string strPath, string strPassword)
	{
		return DecryptByteToByte(File.ReadAllBytes(strPath), strPassword);
	}

	// ---------------------------------------------------------------------- //
	//  받은 데이터를 파일로 저장한다. bCompress 면 GZip 으로 압축해서 저장,
	//  아니면 받은 그대로 (패치 파일 : 차트는 이미 암호화되어 있고 에셋 번들은 그대로 읽힌다)
	public static void Compress(byte[] vData, string strPath, bool bCompress)
	{
		// FileMode.Create truncates an existing file, so a failed write leaves no old content
		// behind.
		using (FileStream vFile = new FileStream(strPath, FileMode.Create, FileAccess.Write))
		{
			if (!bCompress)
			{
				vFile.Write(vData, 0, vData.Length);
				return;
			}

			// The inner using disposes the GZip stream first, which flushes the compressed trailer
			// before the file closes.
			using (GZipStream vZip = new GZipStream(vFile, CompressionMode.Compress))
				vZip.Write(vData, 0, vData.Length);
		}
	}

	// ---------------------------------------------------------------------- //
	private static Aes CreateAES(string strPassword, byte[] vSalt)
	{
		// One PBKDF2 call yields 48 bytes: the first 32 become the key and the last 16 the IV. A
		// null password is treated as empty.
		byte[] vKey = Rfc2898DeriveBytes.Pbkdf2(strPassword ?? string.Empty, vSalt, m_iIteration, HashAlgorithmName.SHA256, m_iKeySize + m_iIVSize);
		Aes vAES = Aes.Create();

		vAES.Mode		= CipherMode.CBC;
		vAES.Padding	= PaddingMode.PKCS7;
		vAES.Key		= vKey.AsSpan(0, m_iKeySize).ToArray();
		vAES.IV			= vKey.AsSpan(m_iKeySize, m_iIVSize).ToArray();
		return vAES;
	}
}
