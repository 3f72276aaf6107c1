/*
 * Computes a 32-byte digest of a byte array or a file by streaming the input through 32-byte
 * blocks. The public Calculate methods run ohash_, then whash_ once or once per read chunk, then
 * chash_, all sharing one TGH state passed by ref in that order. Each full block is added into a
 * running 256-bit sum and compressed into the chaining value by ss_hash. ss_hash derives four
 * round keys in gen_key, encrypts the chaining value in cry_pz with a 32-round network built on
 * ath and the table uzh, and then mixes the result in reg_zdw with a shift register over 16-bit
 * words. chash_ pads the last block and compresses a length block and then the sum before copying
 * out the chaining value.
 */
using System;
using System.IO;
namespace GARVODEX.SECURITY
{
   /// <summary>
   /// Функция хэширования
   /// </summary>
   public class HashNet
   {
      /// <summary>
      /// Матрица перестановки таблица 1
      /// </summary>
      static byte[,] uzh = new byte[4, 256] {
            {0xE4, 0xEA, 0xE9, 0xE2, 0xED, 0xE8, 0xE0, 0xEE, 0xE6, 0xEB, 0xE1,      0xEC, 0xE7, 0xEF, 0xE5, 0xE3, 0xB4, 0xBA, 0xB9, 0xB2, 0xBD, 0xB8,      0xB0, 0xBE, 0xB6, 0xBB, 0xB1, 0xBC, 0xB7, 0xBF, 0xB5, 0xB3, 0x44,      0x4A, 0x49, 0x42, 0x4D, 0x48, 0x40, 0x4E, 0x46, 0x4B, 0x41, 0x4C,      0x47, 0x4F, 0x45, 0x43, 0xC4, 0xCA, 0xC9, 0xC2, 0xCD, 0xC8, 0xC0,      0xCE, 0xC6, 0xCB, 0xC1, 0xCC, 0xC7, 0xCF, 0xC5, 0xC3, 0x64, 0x6A,      0x69, 0x62, 0x6D, 0x68, 0x60, 0x6E, 0x66, 0x6B, 0x61, 0x6C, 0x67,      0x6F, 0x65, 0x63, 0xD4, 0xDA, 0xD9, 0xD2, 0xDD, 0xD8, 0xD0, 0xDE,      0xD6, 0xDB, 0xD1, 0xDC, 0xD7, 0xDF, 0xD5, 0xD3, 0xF4, 0xFA, 0xF9,      0xF2, 0xFD, 0xF8, 0xF0, 0xFE, 0xF6, 0xFB, 0xF1, 0xFC, 0xF7, 0xFF,      0xF5, 0xF3, 0xA4, 0xAA, 0xA9, 0xA2, 0xAD, 0xA8, 0xA0, 0xAE, 0xA6,      0xAB, 0xA1, 0xAC, 0xA7, 0xAF, 0xA5, 0xA3, 0x24, 0x2A, 0x29, 0x22,      0x2D, 0x28, 0x20, 0x2E, 0x26, 0x2B, 0x21, 0x2C, 0x27, 0x2F, 0x25,      0x23, 0x34, 0x3A, 0x39, 0x32, 0x3D, 0x38, 0x30, 0x3E, 0x36, 0x3B,      0x31, 0x3C, 0x37, 0x3F, 0x35, 0x33, 0x84, 0x8A, 0x89, 0x82, 0x8D,      0x88, 0x80, 0x8E, 0x86, 0x8B, 0x81, 0x8C, 0x87, 0x8F, 0x85, 0x83,      0x14, 0x1A, 0x19, 0x12, 0x1D, 0x18, 0x10, 0x1E, 0x16, 0x1B, 0x11,      0x1C, 0x17, 0x1F, 0x15, 0x13, 0x04, 0x0A, 0x09, 0x02, 0x0D, 0x08,      0x00, 0x0E, 0x06, 0x0B, 0x01, 0x0C, 0x07, 0x0F, 0x05, 0x03, 0x74,      0x7A, 0x79, 0x72, 0x7D, 0x78, 0x70, 0x7E, 0x76, 0x7B, 0x71, 0x7C,      0x77, 0x7F, 0x75, 0x73, 0x54, 0x5A, 0x59, 0x52, 0x5D, 0x58, 0x50,      0x5E, 0x56, 0x5B, 0x51, 0x5C, 0x57, 0x5F, 0x55, 0x53, 0x94, 0x9A,      0x99, 0x92, 0x9D, 0x98, 0x90, 0x9E, 0x96, 0x9B, 0x91, 0x9C, 0x97,      0x9F, 0x95, 0x93
            },
            {0x75, 0x78, 0x71, 0x7D, 0x7A, 0x73, 0x74, 0x72, 0x7E, 0x7F, 0x7C, 0x77, 0x76, 0x70, 0x79, 0x7B,
             0xD5, 0xD8, 0xD1, 0xDD, 0xDA, 0xD3, 0xD4, 0xD2, 0xDE, 0xDF, 0xDC, 0xD7, 0xD6, 0xD0, 0xD9, 0xDB,
             0xA5, 0xA8, 0xA1, 0xAD, 0xAA, 0xA3, 0xA4, 0xA2, 0xAE, 0xAF, 0xAC, 0xA7, 0xA6, 0xA0, 0xA9, 0xAB,
             0x15, 0x18, 0x11, 0x1D, 0x1A, 0x13, 0x14, 0x12, 0x1E, 0x1F, 0x1C, 0x17, 0x16, 0x10, 0x19, 0x1B,
             0x05, 0x08, 0x01, 0x0D, 0x0A, 0x03, 0x04, 0x02, 0x0E, 0x0F, 0x0C, 0x07, 0x06, 0x00, 0x09, 0x0B,
             0x85, 0x88, 0x81, 0x8D, 0x8A, 0x83, 0x84, 0x82, 0x8E, 0x8F, 0x8C, 0x87, 0x86, 0x80, 0x89, 0x8B,
             0x95, 0x98, 0x91, 0x9D, 0x9A, 0x93, 0x94, 0x92, 0x9E, 0x9F, 0x9C, 0x97, 0x96, 0x90, 0x99, 0x9B,
             0xF5, 0xF8, 0xF1, 0xFD, 0xFA, 0xF3, 0xF4, 0xF2, 0xFE, 0xFF, 0xFC, 0xF7, 0xF6, 0xF0, 0xF9, 0xFB,
             0xE5, 0xE8, 0xE1, 0xED, 0xEA, 0xE3, 0xE4, 0xE2, 0xEE, 0xEF, 0xEC, 0xE7, 0xE6, 0xE0, 0xE9, 0xEB,
             0x45, 0x48, 0x41, 0x4D, 0x4A, 0x43, 0x44, 0x42, 0x4E, 0x4F, 0x4C, 0x47, 0x46, 0x40, 0x49, 0x4B,
             0x65, 0x68, 0x61, 0x6D, 0x6A, 0x63, 0x64, 0x62, 0x6E, 0x6F, 0x6C, 0x67, 0x66, 0x60, 0x69, 0x6B,
             0xC5, 0xC8, 0xC1, 0xCD, 0xCA, 0xC3, 0xC4, 0xC2, 0xCE, 0xCF, 0xCC, 0xC7, 0xC6, 0xC0, 0xC9, 0xCB,
             0xB5, 0xB8, 0xB1, 0xBD, 0xBA, 0xB3, 0xB4, 0xB2, 0xBE, 0xBF, 0xBC, 0xB7, 0xB6, 0xB0, 0xB9, 0xBB,
             0x25, 0x28, 0x21, 0x2D, 0x2A, 0x23, 0x24, 0x22, 0x2E, 0x2F, 0x2C, 0x27, 0x26, 0x20, 0x29, 0x2B,
             0x55, 0x58, 0x51, 0x5D, 0x5A, 0x53, 0x54, 0x52, 0x5E, 0x5F, 0x5C, 0x57, 0x56, 0x50, 0x59, 0x5B,
             0x35, 0x38, 0x31, 0x3D, 0x3A, 0x33, 0x34, 0x32, 0x3E, 0x3F, 0x3C, 0x37, 0x36, 0x30, 0x39, 0x3B}, {0x46, 0x4C, 0x47, 0x41, 0x45, 0x4F, 0x4D, 0x48, 0x44,      0x4A, 0x49, 0x4E, 0x40, 0x43, 0x4B, 0x42, 0xB6, 0xBC, 0xB7, 0xB1,      0xB5, 0xBF, 0xBD, 0xB8, 0xB4, 0xBA, 0xB9, 0xBE, 0xB0, 0xB3, 0xBB,      0xB2, 0xA6, 0xAC, 0xA7, 0xA1, 0xA5, 0xAF, 0xAD, 0xA8, 0xA4, 0xAA,      0xA9, 0xAE, 0xA0, 0xA3, 0xAB, 0xA2, 0x06, 0x0C, 0x07, 0x01, 0x05,      0x0F, 0x0D, 0x08, 0x04, 0x0A, 0x09, 0x0E, 0x00, 0x03, 0x0B, 0x02,      0x76, 0x7C, 0x77, 0x71, 0x75, 0x7F, 0x7D, 0x78, 0x74, 0x7A, 0x79,      0x7E, 0x70, 0x73, 0x7B, 0x72, 0x26, 0x2C, 0x27, 0x21, 0x25, 0x2F,      0x2D, 0x28, 0x24, 0x2A, 0x29, 0x2E, 0x20, 0x23, 0x2B, 0x22, 0x16,      0x1C, 0x17, 0x11, 0x15, 0x1F, 0x1D, 0x18, 0x14, 0x1A, 0x19, 0x1E,      0x10, 0x13, 0x1B, 0x12, 0xD6, 0xDC, 0xD7, 0xD1, 0xD5, 0xDF, 0xDD,      0xD8, 0xD4, 0xDA, 0xD9, 0xDE, 0xD0, 0xD3, 0xDB, 0xD2, 0x36, 0x3C,      0x37, 0x31, 0x35, 0x3F, 0x3D, 0x38, 0x34, 0x3A, 0x39, 0x3E, 0x30,      0x33, 0x3B, 0x32, 0x66, 0x6C, 0x67, 0x61, 0x65, 0x6F, 0x6D, 0x68,      0x64, 0x6A, 0x69, 0x6E, 0x60, 0x63, 0x6B, 0x62, 0x86, 0x8C, 0x87,      0x81, 0x85, 0x8F, 0x8D, 0x88, 0x84, 0x8A, 0x89, 0x8E, 0x80, 0x83,      0x8B, 0x82, 0x56, 0x5C, 0x57, 0x51, 0x55, 0x5F, 0x5D, 0x58, 0x54,      0x5A, 0x59, 0x5E, 0x50, 0x53, 0x5B, 0x52, 0x96, 0x9C, 0x97, 0x91,      0x95, 0x9F, 0x9D, 0x98, 0x94, 0x9A, 0x99, 0x9E, 0x90, 0x93, 0x9B,      0x92, 0xC6, 0xCC, 0xC7, 0xC1, 0xC5, 0xCF, 0xCD, 0xC8, 0xC4, 0xCA,      0xC9, 0xCE, 0xC0, 0xC3, 0xCB, 0xC2, 0xF6, 0xFC, 0xF7, 0xF1, 0xF5,      0xFF, 0xFD, 0xF8, 0xF4, 0xFA, 0xF9, 0xFE, 0xF0, 0xF3, 0xFB, 0xF2,      0xE6, 0xEC, 0xE7, 0xE1, 0xE5, 0xEF, 0xED, 0xE8, 0xE4, 0xEA, 0xE9,      0xEE, 0xE0, 0xE3, 0xEB, 0xE2},
            {0x1D, 0x1B, 0x14, 0x11, 0x13, 0x1F, 0x15, 0x19, 0x10, 0x1A, 0x1E, 0x17, 0x16, 0x18, 0x12, 0x1C,
             0xFD, 0xFB, 0xF4, 0xF1, 0xF3, 0xFF, 0xF5, 0xF9, 0xF0, 0xFA, 0xFE, 0xF7, 0xF6, 0xF8, 0xF2, 0xFC,
             0xDD, 0xDB, 0xD4, 0xD1, 0xD3, 0xDF, 0xD5, 0xD9, 0xD0, 0xDA, 0xDE, 0xD7, 0xD6, 0xD8, 0xD2, 0xDC,
             0x0D, 0x0B, 0x04, 0x01, 0x03, 0x0F, 0x05, 0x09, 0x00, 0x0A, 0x0E, 0x07, 0x06, 0x08, 0x02, 0x0C,
             0x5D, 0x5B, 0x54, 0x51, 0x53, 0x5F, 0x55, 0x59, 0x50, 0x5A, 0x5E, 0x57, 0x56, 0x58, 0x52, 0x5C,
             0x7D, 0x7B, 0x74, 0x71, 0x73, 0x7F, 0x75, 0x79, 0x70, 0x7A, 0x7E, 0x77, 0x76, 0x78, 0x72, 0x7C,
             0xAD, 0xAB, 0xA4, 0xA1, 0xA3, 0xAF, 0xA5, 0xA9, 0xA0, 0xAA, 0xAE, 0xA7, 0xA6, 0xA8, 0xA2, 0xAC,
             0x4D, 0x4B, 0x44, 0x41, 0x43, 0x4F, 0x45, 0x49, 0x40, 0x4A, 0x4E, 0x47, 0x46, 0x48, 0x42, 0x4C,
             0x9D, 0x9B, 0x94, 0x91, 0x93, 0x9F, 0x95, 0x99, 0x90, 0x9A, 0x9E, 0x97, 0x96, 0x98, 0x92, 0x9C,
             0x2D, 0x2B, 0x24, 0x21, 0x23, 0x2F, 0x25, 0x29, 0x20, 0x2A, 0x2E, 0x27, 0x26, 0x28, 0x22, 0x2C,
             0x3D, 0x3B, 0x34, 0x31, 0x33, 0x3F, 0x35, 0x39, 0x30, 0x3A, 0x3E, 0x37, 0x36, 0x38, 0x32, 0x3C,
             0xED, 0xEB, 0xE4, 0xE1, 0xE3, 0xEF, 0xE5, 0xE9, 0xE0, 0xEA, 0xEE, 0xE7, 0xE6, 0xE8, 0xE2, 0xEC,
             0x6D, 0x6B, 0x64, 0x61, 0x63, 0x6F, 0x65, 0x69, 0x60, 0x6A, 0x6E, 0x67, 0x66, 0x68, 0x62, 0x6C,
             0xBD, 0xBB, 0xB4, 0xB1, 0xB3, 0xBF, 0xB5, 0xB9, 0xB0, 0xBA, 0xBE, 0xB7, 0xB6, 0xB8, 0xB2, 0xBC,
             0x8D, 0x8B, 0x84, 0x81, 0x83, 0x8F, 0x85, 0x89, 0x80, 0x8A, 0x8E, 0x87, 0x86, 0x88, 0x82, 0x8C,
             0xCD, 0xCB, 0xC4, 0xC1, 0xC3, 0xCF, 0xC5, 0xC9, 0xC0, 0xCA, 0xCE, 0xC7, 0xC6, 0xC8, 0xC2, 0xCC
            }
      };

      /// <summary>
      /// Streaming state of one hash computation; because it is a struct, every helper takes it by
      /// ref so that counter updates made in whash_ and chash_ reach the caller, while the three
      /// arrays are shared through their references.
      /// </summary>
      struct TGH                  //Структура для HASH
      {
         /// <summary>
         /// Total number of message bytes fed so far; chash_ turns it into a bit count for the
         /// length block.
         /// </summary>
         public Int64 n_hash;
         /// <summary>
         /// Chaining value of 32 bytes, rewritten in place by each ss_hash call and copied out as
         /// the digest.
         /// </summary>
         public Byte[] hh_hash;
         /// <summary>
         /// Buffer for the current block; only bytes below index i_hash hold message data.
         /// </summary>
         public Byte[] mm_hash;
         /// <summary>
         /// Running sum of every full or padded message block, kept by add_l and compressed last in
         /// chash_.
         /// </summary>
         public Byte[] sig_hash;
         /// <summary>
         /// Number of bytes waiting in mm_hash, from 0 to 31 between calls.
         /// </summary>
         public UInt32 i_hash;
      }

      /// <summary>
      /// Модифицированный алгоритм ГОСТ 28147-89
      /// </summary>
      /// <param name="ax">Входные данные</param>
      /// <returns></returns>
      private static UInt32 ath(UInt32 ax)
      {
         // Each byte of ax goes through its own row of uzh (byte 0 through row 0 up to byte 3
         // through row 3) and lands one byte position higher, the top byte wrapping to position 0;
         // the shift by 3 with the top three bits of rx[3] moved to the bottom then rotates left
         // by three more, so the result is the substituted word rotated left by 11 bits.
         byte[] rx = new byte[4];
         rx[1] = uzh[0, (byte)ax];
         rx[2] = uzh[1, (byte)(ax >> 8)];
         rx[3] = uzh[2, (byte)(ax >> 16)];
         rx[0] = uzh[3, (byte)(ax >> 24)];
         return ((Tools.ToUInt32(rx, 0) << 3) | (UInt32)(rx[3] >> 5));
      }

      /// <summary>
      /// Смешивание данных 
      /// </summary>
      /// <param name="k">Блоу ключа</param>
      /// <param name="keyInd">Индекс начала блока ключа</param>
      /// <param name="aa">32 бита значения</param>
      /// <param name="bb">32 бита значения</param>
      private static void pzh(byte[] k, Int32 keyInd, ref UInt32 aa, ref UInt32 bb)
      {
         int i, j;
         // e always holds the half that was just updated, so each step adds the next key word to
         // the other half's newest value; the 32-bit additions wrap in the default unchecked
         // context.
         UInt32 e = aa;
         // Three forward passes over key words 0 to 7 give 24 rounds: bb takes words 0, 2, 4, 6
         // and aa takes 1, 3, 5, 7; the key block spans 32 bytes from keyInd.
         for (j = 0; j < 3; j++)
         {
            i = 0;
            while (i < 8)
            {
               //Smeshivanie bitov
               e = bb = bb ^ ath(e + (Tools.ToUInt32(k, keyInd + 4*i)));
               i++;
               e = aa = aa ^ ath(e + (Tools.ToUInt32(k, keyInd + 4*i)));
               i++;
            }
         }
         // The closing pass walks the key words backwards, bb taking 7, 5, 3, 1 and aa taking 6,
         // 4, 2, 0, for 32 rounds in total.
         i = 7;
         while (i >= 0)
         {
            //Smeshivanie bitov
            e = bb = bb ^ ath(e + (Tools.ToUInt32(k, keyInd + 4*i)));
            i--;
            e = aa = aa ^ ath(e + (Tools.ToUInt32(k, keyInd + 4*i)));
            i--;
         }
      }

      /// <summary>
      /// Операция "две ф.ш."
      /// </summary>
      /// <param name="key">Ключ</param>
      /// <param name="s">Выходной массив</param>
      /// <param name="h">Вход</param>
      private static void cry_pz(byte[] key, byte[] s, byte[] h)
      {
         // h is read as four pairs of little-endian words; pair k is mixed with the key block at
         // byte 32*k of the 128-byte key and written to s with its two words swapped, filling s
         // bytes 0 to 31 and leaving h unchanged.
         UInt32 a, b;
         int i = 0, j = 0, k = 0;
         do
         {
            a = Tools.ToUInt32(h, i++ * 4);
            b = Tools.ToUInt32(h, i++ * 4);
            pzh(key, k++ * 8 * 4, ref a, ref b);
            Array.Copy(Tools.ToBytes(b), 0, s, j++ * 4, 4);
            Array.Copy(Tools.ToBytes(a), 0, s, j++ * 4, 4);
         }
         while (i < 8);
      }

      /// <summary>
      /// Операция "+" по модулю 2^512
      /// </summary>
      /// <param name="Left">Первый 512 битный элемент</param>
      /// <param name="Right">Второй 512 битный элемент</param>
      private static void add_l(byte[] Left, byte[] Right)
      {
         // Adds Right into Left as eight little-endian 32-bit words, lowest first, so 256 bits,
         // and drops the carry out of the last word. Each carry comes from the top bits: neither
         // set gives none, both set gives one, and exactly one set gives a carry only when the
         // sum's top bit is clear, e.g. 0xC0000000 + 0x40000000 wraps to 0 and sets Carry to 1.
         UInt64 TopBit32 = 0x80000000;
         UInt32 bNum = 64 / 8; //хранение переноса 64-битной переменной
         UInt32 jj;
         UInt32 Carry; //перенос
         UInt32 L, R;
         Carry = jj = 0;
         while (jj < bNum)
         {
            L = Tools.ToUInt32(Left, Convert.ToInt32(jj * 4));
            R = Tools.ToUInt32(Right, Convert.ToInt32(jj * 4));
            L += Carry;
            //Addition with the overflow(Carry)
            if (L == 0)
            {
               L = R;
            }
            else
            {
               if (((L | R)
                    & TopBit32)
                   == 0)
               {
                  Carry = 0;
                  L += R;
               }
               else
               {
                  if ((L & R
                         & TopBit32)
                       > 0)
                  {
                     Carry = 1;
                     L += R; //внутренний перенос
                  }
                  else
                  {
                     L += R;
                     Carry = (UInt32)(((L & TopBit32) > 0) ? 0 : 1); //внешний перенос
                  }
               }
            }
            Array.Copy(Tools.ToBytes(L), 0, Left, jj * 4, 4);
            jj++;
         }
      }

      /// <summary>
      /// Функция порождения раундовых ключей "P"
      /// </summary>
      /// <param name="w">Входоной массив из 32 элементов</param>
      /// <param name="key">Массив с ключами</param>
      /// <param name="keyStartPos">Номер элемента для начала цикла</param>
      private static void pn(byte[] w, byte[] key, Int32 keyStartPos)
      {
         // Transposes w into a 32-byte key block: key byte i+4(j-1) takes w byte 8i+j-1, so key
         // word t is built from w bytes t, 8+t, 16+t and 24+t, e.g. key[start+1] = w[8] and
         // key[start+4] = w[1].
         for (int i = 0; i <= 3; i++)
         {
            for (int j = 1; j <= 8; j++)
            {
               key[keyStartPos + i + 4*j - 4] = w[8*i + j - 1];
            }
         }
      }

      /// <summary>
      /// Сдвиг регистров вершин
      /// </summary>
      /// <param name="r">Массив состояния</param>
      /// <param name="startPos">Номер элемента для начала цикла</param>
      private static void s_reg(byte[] r, Int32 startPos)
      {
         // Treating r from startPos as sixteen 16-bit words, appends a new word right after them
         // equal to the XOR of words 0, 1, 2, 3, 12 and 15; callers then advance startPos by 2, so
         // the 32-byte window slides one step along the array.
         r[startPos + 32] = (byte)(r[startPos] ^ r[startPos + 2] ^ r[startPos + 4] ^ r[startPos + 6] ^ r[startPos + 24] ^ r[startPos + 30]);
         r[startPos + 32 + 1] = (byte)(r[startPos + 1] ^ r[startPos + 2 + 1] ^ r[startPos + 4 + 1] ^ r[startPos + 6 + 1] ^ r[startPos + 24 + 1] ^ r[startPos + 30 + 1]);
      }

      /// <summary>
      /// Алгебраическое сложение двух 512 битных векторов
      /// </summary>
      /// <param name="x">Первый 512 битный вектор</param>
      /// <param name="y">Второй 512 битный вектор</param>
      /// <param name="z">Третий 512 битный вектор</param>
      private static void plus(byte[] x, byte[] y, byte[] z)
      {
         plus(x, 0, y, 0, z, 0);
      }

      /// <summary>
      /// Алгебраическое сложение двух 512 битных векторов
      /// </summary>
      /// <param name="x">Первый 512 битный вектор</param>
      /// <param name="startX">Номер элемента для начала цикла x</param>
      /// <param name="y">Второй 512 битный вектор</param>
      /// <param name="startY">Номер элемента для начала цикла y</param>
      /// <param name="z">Третий 512 битный вектор</param>
      /// <param name="startZ">Номер элемента для начала цикла z</param>
      private static void plus(byte[] x, Int32 startX, byte[] y, Int32 startY, byte[] z, Int32 startZ)
      {
         // A 32-byte XOR, not an arithmetic sum; z may be the same range as x, as gen_key and
         // reg_zdw use it in place.
         for (int i = 0; i < 32; i++)
         {
            z[startZ + i] = (byte)(x[startX + i] ^ y[startY + i]);
         }
      }

      /// <summary>
      /// Регистр сдвига
      /// </summary>
      /// <param name="m">Сообщение</param>
      /// <param name="s">Массив</param>
      /// <param name="hh_hash">Ключ</param>
      private static void reg_zdw(byte[] m, byte[] s, byte[] hh_hash)
      {
         int j;
         // s is the 180-byte buffer whose first 32 bytes came from cry_pz; posS only grows, so
         // every step's output stays behind it.
         Int32 posS = 0;

         // After 12 steps the window covers bytes 24 to 55 and the message block is XORed in; one
         // more step and the old chaining value is XORed at 26 to 57; 61 further steps end at 148,
         // and the last step writes bytes 178 and 179, so the buffer holds exactly enough.
         for (j = 0; j < 12; j++)
         {
            s_reg(s, posS);
            posS = posS + 2;
         }
         plus(s, posS, m, 0, s, posS);
         s_reg(s, posS);
         posS = posS + 2;
         plus(s, posS, hh_hash, 0, s, posS);
         for (j = 0; j < 61; j++)
         {
            s_reg(s, posS);
            posS = posS + 2;
         }
         // hh_hash is written only here, so the XOR at the thirteenth step still saw the old
         // chaining value.
         Array.Copy(s, posS, hh_hash, 0, 32); //Возвращаем значение в узел
      }

      /// <summary>
      /// Преобразование C
      /// </summary>
      /// <param name="x">Массив</param>
      /// <param name="startPos">Номер элемента для начала цикла</param>
      private static void aU(byte[] x, Int32 startPos)
      {
         // Appends eight bytes after the 32-byte window at startPos, equal to its first 8 bytes
         // XOR its second 8; advancing startPos by 8 then yields a window of the old blocks 1, 2,
         // 3 and this new block. u has 56 bytes, so calls at 0, 8 and 16 fit exactly.
         for (int i = 0; i < 4; i++)
         {
            x[startPos + 32 + i] = (byte)(x[startPos + i] ^ x[startPos + 8 + i]);
         }
         for (int j = 0; j < 4; j++)
         {
            x[startPos + 36 + j] = (byte)(x[startPos + 4 + j] ^ x[startPos + 12 + j]);
         }
      }

      /// <summary>
      /// Преобразование A
      /// </summary>
      /// <param name="x">Ссылка на массив</param>
      private static void aV(byte[] x)
      {
         //Последовательный сдвиг октетов
         for (int j = 0; j < 12; j++)
         {
            // Same sliding step as aU, done six times at once: word 8+j becomes word j XOR word
            // j+2, filling bytes 32 to 79 of v. Ascending j matters because words 14 and up read
            // words written earlier in this loop; the window at byte 8k holds the step applied k
            // times, which is why gen_key reads v at 16, 32 and 48.
            for (int i = 0; i < 4; i++)
            {
               x[4*(8 + j) + i] = (byte)(x[4*j + i] ^ x[4*(2 + j) + i]);
            }
         }
      }

      /// <summary>
      /// Функция генерации ключей для работы LPS преобразования
      /// </summary>
      /// <param name="m">Сообщение</param>
      /// <param name="k">Массив ключей</param>
      /// <param name="hh_hash">Ключ</param>
      private static void gen_key(byte[] m, byte[] k, byte[] hh_hash)
      {
         // Derives four 32-byte round keys into k at offsets 0, 32, 64 and 96, each through pn
         // from W; u starts as a copy of the chaining value and v as a copy of the block, so
         // neither argument changes.
         byte[] c4 = new byte[32]
         {
            0x00, 0xFF, 0x00, 0xFF, 0x00, 0xFF, 0x00, 0xFF, 0xFF, 0x00, 0xFF,
            0x00, 0xFF, 0x00, 0xFF, 0x00, 0x00, 0xFF, 0xFF, 0x00, 0xFF, 0x00,
            0x00, 0xFF, 0xFF, 0x00, 0x00, 0x00, 0xFF, 0xFF, 0x00, 0xFF
         };
         byte[] u; //64 бита регистра
         byte[] v; //64 бита регистра
         byte[] w; //Служебный массив
         int startPos;

         u = new byte[56];
         v = new byte[80];
         w = new byte[32];



         Array.Copy(hh_hash, u, 32);
         Array.Copy(m, v, 32);

         aV(v); //К массиву V применяется преобразование А.
         plus(u, v, w); //W = U XOR V.
         pn(w, k, 0); //Функция P порождает ключ K1 из W.
         aU(u, 0); //U преобразуется с помощью преобразования C.
      
         startPos = 8; //8 элементов десятеричных перед V.
         plus(u, startPos, v, 2 * 8, w, 0); //W = U8 XOR V2.
         pn(w, k, 32 * 1); //Из W генерируется ключ K2.
         aU(u, startPos); //C применяется к элементу U8.

         startPos = 16;
         // c4 is XORed into the u window in place before both W and aU(u,16), so K3 and, through
         // the next window, K4 depend on it.
         plus(u, startPos, c4, 0, u, startPos); //U16 преобразуется с помощью C4 (строка 2).
         plus(u, startPos, v, 4 * 8, w, 0); //W = U16 XOR V4.
         pn(w, k, 32 * 2); //K3 генерируется из W.
         aU(u, startPos); //Преобразование C.

         // The last key uses u after three aU steps and v after six aV steps.
         startPos = 24;
         plus(u, startPos, v, 6 * 8, w, 0); //W = U24 XOR V6.
         pn(w, k, 32 * 3); //K4 порождается из W.
      }

      /// <summary>
      /// Оценка количества частных блоков сообщения или конечных выходящих данных
      /// </summary>
      /// <param name="m">Сообщение</param>
      /// <param name="hh_hash">Ключ</param>
      private static void ss_hash(byte[] m, byte[] hh_hash)
      {
         // gen_key reads the old chaining value, cry_pz encrypts it without changing it, and
         // reg_zdw replaces it only at its end, so the three calls must stay in this order; k
         // carries the four keys and keys the 180-byte register buffer.
         byte[] keys = new byte[180];
         byte[] k = new byte[128];

         gen_key(m, k, hh_hash); //Создание ключей
         cry_pz(k, keys, hh_hash); //"двойное" зашифрование.
         reg_zdw(m, keys, hh_hash); //Сдвиг регистров
      }

      /// <summary>
      /// Инициализация
      /// </summary>
      /// <param name="gm">gm</param>
      private static void ohash_(ref TGH gm)
      {
         // Allocates the three 32-byte buffers with every byte zero and clears both counters;
         // whash_ and chash_ assume this has run.
         gm.hh_hash = new byte[32];
         gm.mm_hash = new byte[32];
         gm.sig_hash = new byte[32];

         gm.i_hash = 0;
         gm.n_hash = 0;
      }

      /// <summary>
      /// Хеширование по 32 байта
      /// </summary>
      /// <param name="gm">gm</param>
      /// <param name="b">b</param>
      /// <param name="n">n</param>
      private static void whash_(ref TGH gm, byte[] b, UInt32 n)
      {
         UInt32 nn;
         UInt32 kk = 0; //индекс в b
         // Counts every byte passed in, including those only buffered; b must hold at least n
         // bytes from index 0.
         gm.n_hash += n;
         // Runs only while buffered plus new bytes complete a block; e.g. with i_hash 20 and n 50,
         // the first pass copies 12 bytes, the second the next 32, and the last 6 stay buffered
         // with i_hash 6.
         while (n + gm.i_hash >= 32)
         {
            nn = 32 - gm.i_hash;
            Array.Copy(b, kk, gm.mm_hash, gm.i_hash, nn);
            kk = kk + nn;
            n = n - nn;
            gm.i_hash = 0;
            // Each completed block is added into the sum and then compressed into the chaining
            // value.
            add_l(gm.sig_hash, gm.mm_hash);
            ss_hash(gm.mm_hash, gm.hh_hash);
         }
         if (n > 0)
         {
            Array.Copy(b, kk, gm.mm_hash, gm.i_hash, n);
         }
         gm.i_hash = gm.i_hash + n;
      }

      /// <summary>
      /// chash_
      /// </summary>
      /// <param name="gm">gm</param>
      /// <param name="kh">kh</param>
      private static void chash_(ref TGH gm, byte[] kh)
      {
         int i;
         // Zero-fills the unused tail of the buffer so a partial block is hashed as if padded with
         // zeros.
         if (gm.i_hash < 32)
         {
            for (i = 0; i < 32 - gm.i_hash; i++)
            {
               gm.mm_hash[gm.i_hash + i] = 0;
            }
         }
         // A tail only runs when it holds at least one byte, so empty input or a multiple of 32
         // bytes goes straight to the length block.
         if (gm.i_hash > 0)
         {
            add_l(gm.sig_hash, gm.mm_hash);
            ss_hash(gm.mm_hash, gm.hh_hash);
         }
         // Writes the message length in bits as the low four bytes, little-endian, of an otherwise
         // zero block; higher bytes of the count are dropped. Example: 5 bytes give 40 bits, so
         // mm_hash[0] is 0x28 and the rest are 0.
         gm.n_hash = gm.n_hash * 8;
         gm.mm_hash[0] = (byte)gm.n_hash;
         gm.n_hash = gm.n_hash / 256;
         gm.mm_hash[1] = (byte)gm.n_hash;
         gm.n_hash = gm.n_hash / 256;
         gm.mm_hash[2] = (byte)gm.n_hash;
         gm.n_hash = gm.n_hash / 256;
         gm.mm_hash[3] = (byte)gm.n_hash;
         gm.n_hash = gm.n_hash / 256;
         for (i = 0; i < 28; i++)
         {
            gm.mm_hash[4 + i] = 0;
         }
         // The length block and then the block sum are compressed as messages into the chaining
         // value; kh must hold at least 32 bytes.
         ss_hash(gm.mm_hash, gm.hh_hash);
         ss_hash(gm.sig_hash, gm.hh_hash);
         Array.Copy(gm.hh_hash, kh, 32);
      }

      /// <summary>
      /// Хеширование данных
      /// </summary>
      /// <param name="Data">Данные для хеширования</param>
      /// <param name="nLength">Количество байт данных</param>
      /// <param name="Hash">Хеш данных</param>
      private static Int32 hash_data(byte[] Data, UInt32 nLength, byte[] Hash)
      {
         // hash_data runs the three stages once over the whole buffer and returns 0 in every case.
         TGH gm = default(TGH);
         ohash_(ref gm);
         whash_(ref gm, Data, nLength);
         chash_(ref gm, Hash);
         return 0;
      }

      /// <summary>
      /// Хеширование файла
      /// </summary>
      /// <param name="pathFile">pathFile</param>
      /// <param name="Hash">Hash</param>
      private static Int32 hash_file(string pathFile, byte[] Hash)
      {
         TGH gm = default(TGH);
         ohash_(ref gm);
         // Chunk size does not change the digest, because whash_ carries partial blocks between
         // calls.
         int sizeIo = 16384; // 16 KiB
         byte[] arr = new byte[sizeIo];

         using (FileStream fs = new FileStream(pathFile, FileMode.Open, FileAccess.Read))
         {
            int cnt;
            while ((cnt = fs.Read(arr, 0, sizeIo)) > 0)
            {
               whash_(ref gm, arr, (UInt32)cnt);
            }
         }
         // Finishing happens after the stream is closed, on the state built from all chunks.
         chash_(ref gm, Hash);
         return 0;
      }

      /// <summary>
      /// Рассчитать Хэш
      /// </summary>
      /// <param name="data">Массив с данными</param>
      /// <param name="length">Количество байт данных</param>
      /// <param name="hashstart">Хэш</param>
      public static byte[] Calculate(byte[] data, Int32 length, byte[] hashstart)
      {
         // Fills and returns the same hashstart array; hashstart must hold at least 32 bytes and
         // length must not exceed data.Length, or Array.Copy throws.
         if (hash_data(data, (UInt32)length, hashstart) == 0)
         {
            return hashstart;
         }
         else
         {
            throw new ApplicationException("Ошибка расчёта Хеш-функции: " + System.Runtime.InteropServices.Marshal.GetLastWin32Error().ToString());
         }
      }

      /// <summary>
      /// Рассчитать Хэш файла
      /// </summary>
      /// <param name="filePath">Файл с данными</param>
      /// <returns>Хэш</returns>
      public static byte[] Calculate(string filePath)
      {
         // A missing path raises ApplicationException before any read; otherwise the digest is
         // returned in a new 32-byte array.
         if (!File.Exists(filePath))
         {
            throw new ApplicationException("Ошибка расчёта Хеш-функции: Не найден файл:" + filePath);
         }
         byte[] hashstart = new byte[32];
         if (hash_file(filePath, hashstart) == 0)
         {
            return hashstart;
         }
         else
         {
            throw new ApplicationException("Ошибка расчёта Хеш-функции: " + System.Runtime.InteropServices.Marshal.GetLastWin32Error().ToString());
         }
      }

      /// <summary>
      /// Сравнить Хэш
      /// </summary>
      /// <param name="h1">Хэш1</param>
      /// <param name="h2">Хэш2</param>
      public static bool Compare(byte[] h1, byte[] h2)
      {
         // Two null or differently sized arrays never match; otherwise the bytes are compared in
         // order, returning false at the first difference.
         if (h1 == null || h2 == null)
            return false;
         if (h1.Length != h2.Length)
            return false;
         for (int i = 0; i < h1.Length; i++)
         {
            if (h1[i] != h2[i])
               return false;
         }
         return true;
      }
   }
}
