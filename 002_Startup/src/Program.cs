/*
 * Encrypts a fixed input file into a second file, then reads that file back and decrypts it into a
 * third, all in one run.
 */
using System;
using System.Security.Cryptography;

public static partial class Program
{
    public static void main()
    {
        Console.WriteLine("Podaj ścieżkę do pliku, który chcesz zaszyfrować:");
        var filePath = @"P:\kurs c#\kod\szyfr.txt";

        try
        {
            var largeData = readFromFile(filePath);
            // The key and IV stay only in local variables, and decryption must reuse them; this
            // method never saves them.
            var (key, iv) = generateKeyAndIV();

            var encryptedData = encryptData(largeData, key, iv);
            var outputEncryptedFilePath = @"P:\kurs c#\kod\szyfr1.txt";
            writeToFile(outputEncryptedFilePath, encryptedData);

            Console.WriteLine("Plik zaszyfrowany pomyślnie zapisany.");

            // Reads the encrypted file back instead of reusing encryptedData, so decryption works
            // on what was written.
            var encryptedDataFromFile = readFromFile(outputEncryptedFilePath);
            var decryptedData = decryptData(encryptedDataFromFile, key, iv);
            var outputDecryptedFilePath = @"P:\kurs c#\kod\szyfr2.txt";
            writeToFile(outputDecryptedFilePath, decryptedData);

            Console.WriteLine("Plik odszyfrowany pomyślnie zapisany.");
        }
        catch (Exception ex)
        {
            // A failure at any step skips all later steps and prints only the exception message.
            Console.WriteLine($"Wystąpił błąd: {ex.Message}");
        }
    }
}
