using System;
namespace GARVODEX.SECURITY
{
   class Tools
   {

      /// <summary>
      /// Получить Массив Байт из UInt32
      /// </summary>
      /// <param name="N">Значение UInt32</param>
      /// <returns>Байты</returns>
      public static byte[] ToBytes(UInt32 N)
      {
         byte[] res = new byte[] { (byte)N, 0, 0, 0 };
         N >>= 8; res[1] = (byte)N;
         N >>= 8; res[2] = (byte)N;
         N >>= 8; res[3] = (byte)N;
         return res;
      }
      /// <summary>
      /// Перевести число в little-endian
      /// </summary>
      /// <param name="N"></param>
      /// <param name="len">Количество байнт результирующего массива</param>
      /// <returns></returns>
      public static byte[] ToBytes(UInt32 N, int len)
      {
         byte[] res = new byte[len];
         for (int i = 0; i < len; i++)
         {
            res[i] = (byte)N;
            N >>= 8;
         }
         return res;
      }
      /// <summary>
      /// Возврадает UInt32
      /// </summary>
      /// <param name="src"></param>
      /// <param name="start"></param>
      /// <returns></returns>
      public static UInt32 ToUInt32(byte[] src, int start)
      {
         UInt32 get = ((((UInt32)0 + src[start + 3]) << 8) + src[start + 2]) << 8;
         get = (get + src[start + 1]) << 8;
         get = get + src[start];
         return get;
      }

      /// <summary>
      /// little-endian в int
      /// </summary>
      /// <param name="data"></param>
      /// <returns></returns>
      public static UInt32 ToInt(byte[] data)
      {
         UInt32 ret = 0;
         for (int i = 0; i < 4; i++)
         {
            ret |= data[data.Length - (i + 1)];
            if (i != 3)
            {
               ret <<= 8;
            }
         }
         return ret;
      }


      /// <summary>
      /// Сложение d1 с d2
      /// </summary>
      /// <param name="d1">Первое слагаемое</param>
      /// <param name="d2">Байты в формате little-endian</param>
      /// <returns>d1 + d2</returns>
      public static byte[] Plus(byte[] d1, UInt32 d2)
      {
         return Plus(d1, ToBytes(d2));
      }
      /// <summary>
      /// Сложение d1 с d2
      /// </summary>
      /// <param name="d1">Первое слагаемое</param>
      /// <param name="d2">Второе слагаемое</param>
      /// <returns>d1 + d2</returns>
      public static byte[] Plus(byte[] d1, byte[] d2)
      {
         byte[] ret = new byte[d1.Length];
         int carry = 0;
         for (int i = 0; i < d1.Length; i++)
         {
            carry += d1[i] + d2[i];
            ret[i] = (byte)carry;
            carry >>= 8;
         }
         return ret;
      }

      /// <summary>
      /// Побитовое xor
      /// </summary>
      /// <param name="d1"></param>
      /// <param name="d2">Байты в формате little-endian</param>
      /// <returns>d1 + d2</returns>
      public static byte[] XOR(byte[] d1, UInt32 d2)
      {
         return XOR(d1, ToBytes(d2));
      }
      /// <summary>
      /// Побитовое xor
      /// </summary>
      /// <param name="d1"></param>
      /// <param name="d2"></param>
      /// <returns>d1 XOR d2</returns>
      public static byte[] XOR(byte[] d1, byte[] d2)
      {
         byte[] ret = new byte[d1.Length];
         for (int i = 0; i < d1.Length; i++)
         {
            ret[i] = (byte)(d1[i] ^ d2[i]);
         }
         return ret;
      }
      /// <summary>
      /// Возвращает Строку из Contents
      /// </summary>
      /// <param name="data">Contents</param>
      /// <returns>Строка</returns>
      public static string ToStr(byte[] data)
      {
         string res = "0x";
         foreach (byte b in data)
         {
            res = res + string.Format("{0:X2}", b);
         }
         return res;
      }
      public static bool CompareData(byte[] buf1, byte[] buf2)
      {
         if (buf1.Length != buf2.Length)
         {
            Console.WriteLine("Number of bytes in two buffer are different {0}:{1}", buf1.Length, buf2.Length);
            return false;
         }
         for (int i = 0; i < buf1.Length; i++)
         {
            if (buf1[i] != buf2[i])
            {
               Console.WriteLine("byte {0} is different {1}|{2}", i, buf1[i], buf2[i]);
               return false;
            }
         }
         Console.WriteLine("All bytes compare.");
         return true;
      }
   }
}
