/*
 * Moves values between .NET primitive types and the byte buffers, strings and 16-bit register
 * counts of a G4 device driver. Byte arrays are read into primitives by BitConverter in the
 * machine's byte order. BytesToObject can first reverse a field whose most significant byte comes
 * first, and SwapBytesByType reverses such a field in place. Text is mapped one byte per character
 * through ISO-8859-1. G4 type codes and names map to .NET types, and SetBit, ClearBit and GetBit
 * work on any integral value through a ulong. The methods keep no shared state.
 */
using Norvatec.FlowGate500.Infrastructure.GlobalTypes;
using Norvatec.FlowGate500.Infrastructure.GlobalNames;
using Norvatec.FlowGate500.Infrastructure.Trace;
using System;
using System.Linq;
using System.Text;


namespace Norvatec.FlowGate500.Driver.Device.G4
{
    public static class TypeConversion
    {
        /// <summary>
        /// Converts the referenced portion of the Byte Array into a string.
        /// </summary>
        /// <param name="bBuf">The buffer to convert from.</param>        
        /// <param name="startindex">Index to begin the copy operation.</param>
        /// <param name="length">Length of bytes to copy.</param>
        /// <returns>The string value from the byte array.</returns>
        public static string ByteArrayToString( byte[] bBuf, 
                                                int startindex, 
                                                int length )
        {
            // The copy range must lie inside bBuf, or Array.Copy throws; a length of 0 yields an
            // empty string.
            byte[] frameByteOut = new byte[length];

            Array.Copy( bBuf, 
                        startindex, 
                        frameByteOut, 
                        0, 
                        length );

            // ISO-8859-1 maps each byte to the character with the same code, so the string has
            // exactly length characters and no byte is lost.
            Encoding enc = Encoding.GetEncoding( "ISO-8859-1" );

            return enc.GetString( frameByteOut );
        }

        /// <summary>
        /// Convenience overload that reads the value from the start of nB.
        /// </summary>
        public static void BytesToObject(ref object objDest, byte[] nB, bool msbIsFirstInBytes = true)
        {
            BytesToObject(ref objDest, nB, 0, msbIsFirstInBytes);
        }

        /// <summary>
        /// objDest must be non-null, because only its runtime type selects the decoding. The boxed
        /// value is then replaced through the ref, so the caller's variable gets a new object of
        /// the same type. A null nB returns without change. Any type outside the listed cases
        /// throws NotSupportedException; with msbIsFirstInBytes set, ConverToModbusRegCount throws
        /// it first.
        /// </summary>
        public static void BytesToObject( ref object objDest, 
                                          byte[] nB,
                                          int offset,
                                          bool msbIsFirstInBytes = true )
        {
            if( nB == null )
            {
                return;
            }

            TypeCode type = Type.GetTypeCode( objDest.GetType() );

            if( msbIsFirstInBytes )
            {
                // Only the value's own bytes, from offset on, are reversed and then read from 0.
                int size = type == TypeCode.Byte ? 1 : 2 * ConverToModbusRegCount( objDest.GetType() );
                nB = nB.Skip( offset ).Take( size ).Reverse().ToArray(); //invert
                // The reversed array holds only this value, so reading must restart at 0 rather
                // than at the caller's offset.
                offset = 0;
            }

            switch( type )
            {
                case TypeCode.Char:
                    objDest = BitConverter.ToChar( nB, offset );
                    break;
                case TypeCode.Byte:
                    // For msb-first input, the single byte at offset was copied to index 0 above.
                    objDest = nB[offset];
                    break;
                case TypeCode.UInt16:
                    objDest = BitConverter.ToUInt16(nB, offset);
                    break;
                case TypeCode.Int16:
                    objDest = BitConverter.ToInt16(nB, offset);
                    break;
                case TypeCode.UInt32:
                    objDest = BitConverter.ToUInt32( nB, offset );
                    break;
                case TypeCode.Int32:
                    objDest = BitConverter.ToInt32(nB, offset);
                    break;
                case TypeCode.UInt64:
                    objDest = BitConverter.ToUInt64(nB, offset);
                    break;
                case TypeCode.Int64:
                    objDest = BitConverter.ToInt64(nB, offset);
                    break;
                case TypeCode.Single:
                    objDest = BitConverter.ToSingle(nB, offset);
                    break;
                case TypeCode.Double:
                    objDest = BitConverter.ToDouble( nB, offset );
                    break;
                default:
                    throw new NotSupportedException("Type not in supported.");
            }
        }


        /// <summary>
        /// The value is widened to ulong, masked, and written back as the original type. Example:
        /// (ushort)5 with bitposition 0 gives mask ...FE, so the result is 4. A negative signed
        /// value makes Convert.ToUInt64 throw OverflowException. On a little-endian machine the
        /// flag passed below is false, so BytesToObject reads the low-order bytes at the start of
        /// the 8-byte buffer.
        /// </summary>
        public static void ClearBit(ref object bitSource, int bitposition)
        {
            ulong bitSourceULONG = Convert.ToUInt64(bitSource);
            ulong bitMask = 0x0000000000000001;
            // C# masks a ulong shift count to its low 6 bits, so a bitposition of 64 acts as 0.
            bitMask <<= bitposition;
            bitMask = ~bitMask;
            ulong resultBits = bitSourceULONG & bitMask;
            BytesToObject(ref bitSource, BitConverter.GetBytes(resultBits), !BitConverter.IsLittleEndian);
        }

        /// <summary>
        /// Counts 16-bit registers: the byte size divided by two, with Byte and Char still taking
        /// one whole register. Example: Double is 8 bytes, giving 4 registers. BytesToObject uses
        /// twice this count as the field size to reverse.
        /// </summary>
        public static int ConverToModbusRegCount(Type valTyp)
        {
            int iRegCount;//Number of registers required to exchange data
            TypeCode type = Type.GetTypeCode( valTyp );

            switch( type )
            {
                case TypeCode.Char:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                    iRegCount = 1;
                    break;
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Single:
                    iRegCount = 2;
                    break;
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Double:
                    iRegCount = 4;
                    break;
                default:
                    throw new NotSupportedException("Type not in supported.");

            }
            return iRegCount;
        }

        /// <summary>
        /// A null valTyp returns null. Numeric types are read in the machine's byte order without
        /// swapping, so a field in the other order must be reversed first, for example with
        /// SwapBytesByType.
        /// </summary>
        public static object ConvertBytesToObject( Type valTyp, byte[] valBuf, int valStartIdx)
        {
            object retVal = null;

            if (valTyp != null)
            {
                TypeCode type = Type.GetTypeCode(valTyp);
                switch (type)
                {
                    case TypeCode.Char:
                        // Only one byte is used, taken as a character code; 0x41 gives 'A'.
                        retVal = (char)valBuf[valStartIdx];
                        break;
                    case TypeCode.Byte:
                        retVal = valBuf[valStartIdx];
                        break;
                    case TypeCode.UInt16:
                        retVal = BitConverter.ToUInt16(valBuf, valStartIdx);
                        break;
                    case TypeCode.UInt32:
                        retVal = BitConverter.ToUInt32(valBuf, valStartIdx);
                        break;
                    case TypeCode.Int16:
                        retVal = BitConverter.ToInt16(valBuf, valStartIdx);
                        break;
                    case TypeCode.Int32:
                        retVal = BitConverter.ToInt32(valBuf, valStartIdx);
                        break;
                    case TypeCode.Int64:
                        byte[] b64 = new byte[8];
                        // All 8 bytes of the Int64 are copied. Example: bytes FF x 8 give -1.
                        Array.Copy(valBuf, valStartIdx, b64, 0, 8);
                        retVal = BitConverter.ToInt64(b64, 0);
                        break;
                    case TypeCode.Single:
                        retVal = BitConverter.ToSingle(valBuf, valStartIdx);
                        break;
                    case TypeCode.Double:
                        retVal = BitConverter.ToDouble(valBuf, valStartIdx);
                        break;
                    case TypeCode.String:
                        Encoding enc = Encoding.GetEncoding("ISO-8859-1");
                        // Exactly 4 bytes are decoded, then trailing NUL characters are removed.
                        // Example: 'A','B',0,0 gives "AB".
                        string strBuf = enc.GetString( valBuf, valStartIdx, 4 );
                        retVal = strBuf.TrimEnd(new char[] { '\0' } );
                        break;
                    default:
                        throw new NotSupportedException("Type not in supported.");                
                }
            }
            return retVal;
        }
        /// <summary>
        /// Parses with the current culture. Char and Byte both return a boxed byte, not a char.
        /// Types without a case, Double among them, return the input string itself. Any parse
        /// failure, including null input, format errors and overflow such as "300" for Byte, is
        /// traced and gives null.
        /// </summary>
        public static object ConvertStringToObject(Type valTyp, string value)
        {
            TypeCode type = Type.GetTypeCode(valTyp);
            try
            {
                switch (type)
                {
                    case TypeCode.Char:
                    case TypeCode.Byte:
                        return Byte.Parse(value);
                    case TypeCode.UInt16:
                        return UInt16.Parse(value);
                    case TypeCode.UInt32:
                        return UInt32.Parse(value);
                    case TypeCode.Int16:
                        return Int16.Parse(value);
                    case TypeCode.Int32:
                        return Int32.Parse(value);
                    case TypeCode.Single:
                        return Single.Parse(value);
                    case TypeCode.UInt64:
                        return UInt64.Parse(value);
                    case TypeCode.Int64:
                        return Int64.Parse(value);
                    default:
                        return Convert.ToString(value);
                }
            }
            catch (Exception exc)
            {
                Tracer.Trace(TraceLevel.Error, "TypeConversation", "ConvertStringToObject", "Wert wurde nicht konvertiert:" + value + " " + exc.Message);
            }
            return null;
        }
        /// <summary>
        /// G4 driver data type codes; ConvertToNetTypes maps each one to the .NET type used to read
        /// or write it.
        /// </summary>
        public enum Ftype
        {
            TypeUint16,
            TypeSint16,
            TypeUint32,
            TypeSint32,
            TypeFloat32,
            TypeString16,
            TypeChar
        }
        /// <summary>
        /// TypeString16 maps to UInt16, so such a field is handled as a single 16-bit register
        /// value. Every enum member has a case; only an integer cast to Ftype outside the defined
        /// values reaches the throw.
        /// </summary>
        public static Type ConvertToNetTypes(Ftype g4DrvDataType)
        {
             Type retTyp;


             switch (g4DrvDataType)
             {
                 case Ftype.TypeChar:
                     retTyp = typeof(char);

                     break;
                 case Ftype.TypeUint16:
                     retTyp = typeof(UInt16);

                     break;
                 case Ftype.TypeSint16:
                     retTyp = typeof(Int16);

                     break;
                 case Ftype.TypeUint32:
                     retTyp = typeof(UInt32);

                     break;
                 case Ftype.TypeSint32:
                     retTyp = typeof(Int32);

                     break;
                 case Ftype.TypeString16:
                     retTyp = typeof(UInt16);

                     break;
                 case Ftype.TypeFloat32:
                     retTyp = typeof(Single);
              
                     break;
                 default:
                     throw new NotSupportedException("Type not in supported.");
             }
            return retTyp;
             
        }
        /// <summary>
        /// Gives the same mapping as ConvertToNetTypes, keyed by upper-case type names. The match
        /// is case-sensitive. A null name or any other spelling, such as "uint16", reaches the
        /// default and throws NotSupportedException.
        /// </summary>
        public static Type ConvertToNetTypesByName(string G4TypeName)
        {
            Type retTyp;


            switch (G4TypeName)
            {
                case "CHAR":

                    retTyp = typeof(char);
                    break;

                case "UINT16":
                     retTyp = typeof(UInt16);

                    break;
                case "SINT16":
                     retTyp = typeof(Int16);

                    break;
                case "UINT32":
                     retTyp = typeof(UInt32);

                    break;
                case "SINT32":
                     retTyp = typeof(Int32);

                    break;
                case "STRING16":
                    retTyp = typeof(UInt16);

                    break;
                case "FLOAT32":
                    retTyp = typeof(Single);

                    break;
                default:
                    throw new NotSupportedException("Type not in supported.");
            }
            return retTyp;

        }


        /// <summary>
        /// Widens the value to ulong and tests a single bit. Example: 0x0A at bitPosition 1 uses
        /// mask 2 and returns true. A negative signed value makes Convert.ToUInt64 throw
        /// OverflowException.
        /// </summary>
        public static bool GetBit(object bitSource, int bitPosition)
        {
            ulong bitSourceLONG = Convert.ToUInt64(bitSource);
            ulong bitMask = 0x0000000000000001;
            bitMask <<= bitPosition;
            return ((bitSourceLONG & bitMask) == bitMask);
        }

        /// <summary>
        /// value is expected to be a string and is parsed with iFrmPro into bytes in the machine's
        /// byte order. Example: UInt32 "258" on a little-endian machine gives {0x02, 0x01, 0, 0}.
        /// If parsing throws, or the type is unsupported, the error is traced and the initial 4
        /// zero bytes are returned.
        /// </summary>
        public static byte[] OjectToByteArray(object value, Type valTyp, IFormatProvider iFrmPro)
        {
            byte[] buf = new byte[4];
            TypeCode type = Type.GetTypeCode(valTyp);
            try
            {
                switch (type)
                {
                    case TypeCode.Char:
                    case TypeCode.Byte:
                        // Char and Byte are padded to 2 bytes so the value fills one 16-bit
                        // register, with the parsed byte first and zero after it.
                        buf = new byte[2];
                        buf[0] = Byte.Parse((string)value);
                        buf[1] = 0 ;
                        break;
                    case TypeCode.UInt16:
                        buf = BitConverter.GetBytes(UInt16.Parse((string)value, iFrmPro));
                        break;
                    case TypeCode.Int16:
                        buf = BitConverter.GetBytes(Int16.Parse((string)value, iFrmPro));
                        break;
                    case TypeCode.UInt32:
                        buf = BitConverter.GetBytes(UInt32.Parse((string)value, iFrmPro));
                        break;
                    case TypeCode.Int32:
                        buf = BitConverter.GetBytes(Int32.Parse((string)value, iFrmPro));
                        break;
                    case TypeCode.Single:
                        buf = BitConverter.GetBytes(Single.Parse((string)value, iFrmPro));
                        break;
                    case TypeCode.UInt64:
                        buf = BitConverter.GetBytes(UInt64.Parse((string)value, iFrmPro));
                        break;
                    case TypeCode.Int64:
                        buf = BitConverter.GetBytes(Int64.Parse((string)value, iFrmPro));
                        break;
                    default:
                        // This throw is caught by the handler below, so callers get the 4 zero
                        // bytes, not an exception.
                        throw new NotSupportedException("Type not in supported.");
                }
            }
            catch (Exception exc)
            {
                Tracer.Trace(TraceLevel.Error, "TypeConversation", "OjectToByteArray", "Wert wurde nicht konvertiert:" + (string)value + " " + exc.Message);
            }


            return buf;
        }


        /// <summary>
        /// Works like ClearBit but ORs the mask in. Example: (ushort)4 with bitposition 0 gives 5.
        /// </summary>
        public static void SetBit(ref object bitSource, int bitposition)
        {
            ulong bitSourceULONG = Convert.ToUInt64(bitSource);
            ulong bitMask = 0x0000000000000001;
            bitMask <<= bitposition;
            ulong resultBits = bitSourceULONG | bitMask;
            BytesToObject(ref bitSource, BitConverter.GetBytes(resultBits), !BitConverter.IsLittleEndian);
        }

        /// <summary>
        /// Encodes one byte per character through ISO-8859-1, the reverse of ByteArrayToString for
        /// characters 0 to 255. A null str makes GetBytes throw.
        /// </summary>
        public static byte[] StringToByteArray(string str)
        {
            Encoding enc = System.Text.Encoding.GetEncoding("ISO-8859-1");
            byte[] retBuf = enc.GetBytes(str);
            return retBuf;
        }

        /// <summary>
        /// Reverses the bytes of one field inside valBuf and returns the same array, not a copy. A
        /// null valTyp leaves the buffer unchanged. valStartIdx plus the field size must not exceed
        /// the buffer length, or indexing throws. Example: Int32 at index 2 of {x, x, 1, 2, 3, 4}
        /// becomes {x, x, 4, 3, 2, 1}.
        /// </summary>
        public static byte[] SwapBytesByType(Type valTyp, byte[] valBuf, int valStartIdx)
        {
            // A scratch buffer holds the reversed bytes, so reading and writing do not overlap
            // inside valBuf.
            byte[] tempors = new byte[16];

            if (valTyp != null)
            {
                TypeCode type = Type.GetTypeCode(valTyp);
                switch (type)
                {
                    case TypeCode.Char:
                        // ASCII komprimiert kein Byteswapping notwendig
                        break;
                    case TypeCode.Byte:
                        // keine Wirkung bei Byte --> Kein Byteswapping notwendig
                        break;
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                        tempors[0] = valBuf[valStartIdx + 1];
                        tempors[1] = valBuf[valStartIdx];
                        Array.Copy(tempors, 0, valBuf, valStartIdx, 2);
                        break;
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Single:
                        tempors[0] = valBuf[valStartIdx + 3];
                        tempors[1] = valBuf[valStartIdx + 2];
                        tempors[2] = valBuf[valStartIdx + 1];
                        tempors[3] = valBuf[valStartIdx];
                        Array.Copy(tempors, 0, valBuf, valStartIdx, 4);
                        break;
                    // UInt64 has no case here and falls to the throw.
                    case TypeCode.Int64:
                    case TypeCode.Double:
                        tempors[0] = valBuf[valStartIdx + 7];
                        tempors[1] = valBuf[valStartIdx + 6];
                        tempors[2] = valBuf[valStartIdx + 5];
                        tempors[3] = valBuf[valStartIdx + 4];
                        tempors[4] = valBuf[valStartIdx + 3];
                        tempors[5] = valBuf[valStartIdx + 2];
                        tempors[6] = valBuf[valStartIdx + 1];
                        tempors[7] = valBuf[valStartIdx];
                        Array.Copy(tempors, 0, valBuf, valStartIdx, 8);
                        break;
                    default:
                        throw new NotSupportedException("Type not in supported.");
                }
            }
            return valBuf;
        }
    }
}
