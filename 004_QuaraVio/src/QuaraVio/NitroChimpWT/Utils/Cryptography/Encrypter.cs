/*
 * Batch-encrypts or decrypts the top-level files of one directory. Each method lists the directory
 * and skips .meta and .DS_Store files. It reads each remaining file as text and runs it through
 * Encrypt or Decrypt once per requested layer with the given EncryptionType, logging each result.
 * Only when writeFiles is set is the result saved into an output directory, which is created on
 * demand. Encrypted outputs are named by a category found in the input path, decrypted ones by
 * file index.
 */
using System.IO;
using System.Collections.Generic;

using QuaraVio.Core;
using QuaraVio.Core.Util.Cryptography;

namespace QuaraVio.NitroChimpWT.Utils.Cryptography
{

    /// <summary>
    ///   Encryption utility class for NCWT
    /// </summary>
    public class Encrypter : EncrypterBase
    {

        /// <summary>
        ///   Default constructor       
        /// </summary>
        public Encrypter() : base() {}

        #region Encriptor implemetation

        /// <summary>
        ///   The default encryption key
        /// </summary>
        public override string DefaultEncryptKey
        {
            get
            {

                return "ENCRYPTION_KEY_PLACEHOLDER______";

            }
        }


        /// <summary>
        ///   Use this method for creating encrypted files to be read ingame on build
        /// </summary>
        /// <param name="directoryPath">
        /// A <see cref="System.String"/>
        /// </param>
        public void EncryptFiles(string directoryPath, string encryptionPath, EncryptionType encryptionType, bool writeFiles = false, int encryptionLayers = 1)
        {

            // GetFiles lists only this directory, not subdirectories, and throws if the path does
            // not exist.
            string[] files = Directory.GetFiles(directoryPath);
            
            List<string> fileslist = new List<string>(files);
            // Removes .meta and .DS_Store paths; the same check inside the main loop repeats this,
            // so such files are never read.
            for(int i = 0; i < fileslist.Count; i++)
            {
                
                string checkFile = fileslist[i];
                if(checkFile.EndsWith(".meta") || checkFile.EndsWith(".DS_Store"))
                {
                    fileslist.Remove(checkFile);
                }                
            }                    
                
            files = fileslist.ToArray();                                
            

            // An empty listing, such as a folder holding only .meta files, logs a warning and
            // returns before any output directory is created.
            if (files == null)
            {

                Quavarel.LogError("Couldn't retrieve any files from requested path");
                return;


            } else if (files.Length == 0)
            {

                Quavarel.LogWarning("Requested path has no files in it");
                return;

            }


            for (int i = 0; i < files.Length; i++)
            {
                
                string fileName = files[i];
                if (fileName.EndsWith(".meta") || fileName.EndsWith(".DS_Store")) continue;

                string fileContents = File.ReadAllText(fileName);

                // Empty content is only logged; the file still goes through encryption and, with
                // writeFiles, is written.
                if (string.IsNullOrEmpty(fileContents))
                {

                    Quavarel.LogError(string.Format("Can't encrypt contents of file {0}", fileName));

                } else
                {

                    Quavarel.Log(string.Format("Successfully read contents of file {0}", fileName));

                }

                string encryptedStringBase64 = fileContents;
                // Each layer encrypts the previous layer's output: 2 layers gives
                // Encrypt(Encrypt(text)), and 0 layers passes the text through unchanged.
                for(int j = 0; j < encryptionLayers; j++)
                {
                    
                    encryptedStringBase64 = Encrypt(encryptionType, encryptedStringBase64);
                    
                }

                if (string.IsNullOrEmpty(encryptedStringBase64))
                {

                    Quavarel.LogError(string.Format("Error encrypting contents of file {0}", fileName));

                } else
                {

                    // The full result is logged even when writeFiles is false, so a run without
                    // writing still shows the output.
                    Quavarel.Log(encryptedStringBase64);

                }

                // Without writeFiles, nothing is created or written on disk.
                if (writeFiles)
                {

                    if (!Directory.Exists(encryptionPath))
                    {

                        Directory.CreateDirectory(encryptionPath);

                    }

                    string postFix = string.Empty;
                    // The category comes from the first of these substrings found anywhere in the
                    // full path, checked in this order; a path containing both Bikes and Powerups
                    // gets BIKS. Category files share one output name, so two matching inputs
                    // overwrite each other and the later one wins.
                    if (fileName.Contains("Accessories"))
                    {
                        postFix = "ACCS";
                    }
                    else if (fileName.Contains("Bikes"))
                    {
                        postFix = "BIKS";
                    }
                    else if (fileName.Contains("Characters"))
                    {
                        postFix = "CHRS";
                    }
                    else if (fileName.Contains("IAP_Store"))
                    {
                        postFix = "STR";
                    }
                    //GDD FEATURE SHOP (Powerups)
                    else if (fileName.Contains("Powerups"))
                    {
                        postFix = "PWRUP";
                    } else
                    {
                        // Uncategorized files use their index in the filtered list, e.g. the
                        // fourth file becomes ENC_3.quavarel.
                        postFix = string.Format("{0}", i);
                    }


                    // Output is always ENC_<postfix>.quavarel in encryptionPath, which is created
                    // above if missing.
                    string encryptedFilePath = string.Format("{0}/ENC_{1}.quavarel", encryptionPath, postFix);
                    File.WriteAllText(encryptedFilePath, encryptedStringBase64);
                    
                    // Existence is the only check after writing; a failing WriteAllText throws
                    // instead of reaching the else branch.
                    if (File.Exists(encryptedFilePath))
                    {
                    
                        Quavarel.Log(string.Format("Successfully wrote encrypted file for input {0}", fileName));
                    
                    } else
                    {
                    
                        Quavarel.LogError(string.Format("Encrypted version for file {0} couldn't be written", fileName));
                    
                    }
                }
            }
        }

        /// <summary>
        ///   Use for grabbing all encrypted files and saving them in decrypted format for debugging purposes
        /// </summary>
        /// <param name="directoryPath">
        /// A <see cref="System.String"/>
        /// </param>
        public void DecryptFiles(string directoryPath, string decryptedFilesPath, EncryptionType encryptionType, bool writeFiles = false, int ecryptionLayers = 1)
        {

            // Same listing and filtering as EncryptFiles, with the same early returns.
            string[] files = Directory.GetFiles(directoryPath);
            
            List<string> fileslist = new List<string>(files);
            for(int i = 0; i < fileslist.Count; i++)
            {
                
                string checkFile = fileslist[i];
                if(checkFile.EndsWith(".meta") || checkFile.EndsWith(".DS_Store"))
                {
                    fileslist.Remove(checkFile);
                }                
            }                    
                
            files = fileslist.ToArray();                


            if (files == null)
            {

                Quavarel.LogError("Couldn't retrieve any files from requested path");
                return;


            } else if (files.Length == 0)
            {

                Quavarel.LogWarning("Requested path has no files in it");
                return;

            }

            for (int i = 0; i < files.Length; i++)
            {

                string fileName = files[i];
                if (fileName.EndsWith(".meta") || fileName.EndsWith(".DS_Store")) continue;

                string fileContents = File.ReadAllText(fileName);

                // As in EncryptFiles, empty content is logged and still processed.
                if (string.IsNullOrEmpty(fileContents))
                {

                    Quavarel.LogError(string.Format("Can't encrypt contents of file {0}", fileName));

                } else
                {

                    Quavarel.Log(string.Format("Successfully read contents of file {0}", fileName));

                }

                string encryptedStringBase64 = fileContents;
                // Runs Decrypt ecryptionLayers times, each pass on the previous output; 0 leaves
                // the text unchanged.
                for(int j = 0; j < ecryptionLayers; j++)
                {
                    
                    encryptedStringBase64 = Decrypt(encryptionType, encryptedStringBase64);
                    
                }

                if (string.IsNullOrEmpty(encryptedStringBase64))
                {

                    Quavarel.LogError(string.Format("Error encrypting contents of file {0}", fileName));

                } else
                {

                    Quavarel.Log(encryptedStringBase64);

                }
                
                // The output directory is created and a file written only when writeFiles is set.
                if (writeFiles)
                {

                    if (!Directory.Exists(decryptedFilesPath))
                    {

                        Directory.CreateDirectory(decryptedFilesPath);

                    }

                    // Names use the file's index after filtering, prefixed by 0: index 3 gives
                    // DEC_03.xml and index 12 gives DEC_012.xml. A rerun overwrites files with the
                    // same index.
                    string encryptedFilePath = string.Format("{0}/DEC_0{1}.xml", decryptedFilesPath, i);
                    File.WriteAllText(encryptedFilePath, encryptedStringBase64);

                    if (File.Exists(encryptedFilePath))
                    {

                        Quavarel.Log(string.Format("Successfully wrote decrypted file for input {0}", fileName));

                    }
                    else
                    {

                        Quavarel.LogError(string.Format("Decrypted version for file {0} couldn't be written", fileName));

                    }
                }

            }

        }
        #endregion
    }
}
