/*
 * Holds one command of a template table: a function, a value typed to that function, a fade time,
 * an hour and minute, and a seven-bit weekday mask. Setting CmdFunc (the constructor does it too)
 * chooses Value.ValType, and almost every other member branches on Func: functions ordered below
 * ColourTemp are handled as 0..100 scale values with the VFadeTime field, the rest as colour
 * values with CFadeTime. getValueBytes packs the value into a four-byte little-endian frame and
 * setValue unpacks such a frame, while ToXml/InitWithXml and InitWithCsv carry the same state as
 * text. Func must therefore be set before any value or fade time is read in, and the set methods
 * return this so calls can be chained.
 */
using System.Xml;

namespace BRATAZO.Dalie64PlugIn.Templates
{
    /// <summary>
    /// Ein Kommando aus der Vorlagentabelle.
    /// </summary>
    public class TplCmd
    {
        #region Eigenschaften
        /// <summary>
        /// Index innerhalb der TplTable.
        /// </summary>
        private int Index;

        /// <summary>
        /// Aktueller Function.
        /// </summary>
        private TplFunc Func;

        /// <summary>
        /// Function-Wert.
        /// </summary>
        private TplValue Value;

        /// <summary>
        /// Fade-Zeit.
        /// </summary>
        private TplFadeIn FadeIn;

        /// <summary>
        /// Ausführungstage
        /// </summary>
        private Weekdays DaysOfWeek;

        /// <summary>
        /// Ausführungsuhrzeit
        /// </summary>
        private byte Hour, Minute;
        #endregion

        #region Konstruktor
        /// <summary>
        /// Initialisiert eine neue Instanz der TplCmd-Klasse.
        /// </summary>
        /// <param name="TheIndex">Index innerhalb der TplTable</param>
        /// <param name="TheFunc">Function-Wert</param>
        public TplCmd( int TheIndex, TplFunc TheFunc )
        {
            // The constructor fixes the index, and the index is never changed afterwards.
            Index = TheIndex;
            
            // Alle auf Standardwerte setzen...
            Func = TplFunc.None;
            // Func is reset to None first so that going through the CmdFunc setter counts as a
            // change and sets Value.ValType to match TheFunc; passing None leaves Func at None and
            // ValType untouched.
            CmdFunc = TheFunc; // Und umschalten                                    
            FadeIn.VFadeTime = ValueFadeIn.VFadeIn0;
            Hour = 0;
            Minute = 0;
            // No weekday bit is set, so a new command has the weekday string "0000000".
            DaysOfWeek = (Weekdays)0;
        }
        #endregion

        #region Methoden
        /// <summary>
        /// Gibt den Index der Spaltenposition innerhalb der TplTable zurück
        /// </summary>
        public int TplIndex { get { return Index; } }

        /// <summary>
        /// Aktuellen Function abfragen und setzen.
        /// </summary>
        public TplFunc CmdFunc 
        { 
            // Reads the function that all value and fade handling branches on.
            get { return Func; }
            set
            {
                // None and the current function are ignored, so a command can never be switched
                // back to None, and setting the same function again does not reset ValType.
                if( Func != value && value != TplFunc.None )
                {
                    Func = value;

                    // Only ValType is changed; the other members of Value keep whatever numbers
                    // they held under the previous function.
                    switch( value )
                    {
                        // Fuer allgemeine Leuchtenfunktionen Wert einstellen...
                        case TplFunc.SetValue:                        
                        case TplFunc.SetMinValue:
                        case TplFunc.SetMaxValue:
                            // The three brightness functions share the scale representation that
                            // getValueBytes turns into one byte.
                            Value.ValType = ValueType.ScaleValue; break;

                        // Fuer Farbtemperatur-Werte einstellen...
                        case TplFunc.ColourTemp:
                            // Colour temperature is kept in Kelvin and only converted to mireds in
                            // getValueBytes.
                            Value.ValType = ValueType.TemperaturValue; break;

                        // Fuer XY Farbe einstellen...
                        case TplFunc.ColourXY:
                            Value.ValType = ValueType.XY_Value; break;

                        // Fuer RGBW Farbe einstellen...
                        case TplFunc.ColourRGBW:
                            Value.ValType = ValueType.RGBW_Value; break;

                        // Alle weiteren Functions ohne Wert...
                        default:
                            // Any other function carries no value, and getValueBytes then returns
                            // four zero bytes.
                            Value.ValType = ValueType.None; break;
                    }
                }
            } 
        }

        /// <summary>
        /// Aktuellen Wert abfragen und setzen
        /// </summary>
        public TplValue CmdValue
        { 
            get { return Value; }
            // An assignment whose ValType differs from the current one is silently dropped; e.g.
            // under ColourTemp a TplValue of type ScaleValue leaves Value unchanged, so CmdFunc
            // has to be set first.
            set { if( Value.ValType == value.ValType ) Value = value; }
        }

        /// <summary>
        /// Fade-Zeit abfragen.
        /// </summary>
        public TplFadeIn CmdFadeTime
        {
            // The fade time can only be changed through setFadeTime, InitWithXml or InitWithCsv.
            get { return FadeIn; }
        }

        /// <summary>
        /// Wochentag-Frame abfragen
        /// </summary>
        public Weekdays CmdWeekdays
        {
            get { return DaysOfWeek; }
        }

        /// <summary>
        /// Ausführungsstunde abfragen
        /// </summary>
        public byte CmdHour
        {
            get { return Hour; }
        }

        /// <summary>
        /// Ausführungsminute abfragen
        /// </summary>
        public byte CmdMinute
        {
            get { return Minute; }
        }

        /// <summary>
        /// Gibt die Function-Werte in Form eines Bytearrays zurück.
        /// </summary>
        /// <returns>Byteaaray mit Value[4]</returns>
        public byte[] getValueBytes()
        {
            // Packs the instance's current value with the static overload.
            return getValueBytes( this.Value );
        }

        /// <summary>
        /// Daten-Byte-Array abhängig vom übergebenen Value
        /// </summary>
        /// <param name="TheValue">Wert für das Daten-Byte-Array Value[4]</param>
        /// <returns>Byteaaray mit Value[4]</returns>
        public static byte[] getValueBytes( TplValue TheValue )
        {
            const byte NILL = 0x00;
            // The frame is always four bytes; bytes a value type does not use stay zero.
            byte[] Value = new byte[]{ NILL, NILL, NILL, NILL };
            switch( TheValue.ValType )
            {
                // Funktionswerte...
                case ValueType.ScaleValue:
                    {
                        // Maps the 0..100 percentage onto 0..255; e.g. 50 gives 127.5, which
                        // Math.Round rounds to the even 128.
                        Value[0] = ( byte )System.Math.Round( TheValue.ScaleVal * 255.0 / 100.0 );
                        Value[1] = Value[2] = Value[3] = NILL;
                    }
                    break;

                // Farbtemperatur in Kelvin...
                case ValueType.TemperaturValue:
                    {
                        // Converts Kelvin to mireds as 1000000 / K, e.g. 4000 K gives 250; a
                        // temperature of 0 yields 0 mireds instead of a division by zero.
                        ushort Mireds = TheValue.Temperatur == 0 ? ( ushort )( 0x00 ) :
                            ( ushort )System.Math.Round( 1000000.0f / TheValue.Temperatur );

                        // Low byte first: 250 mireds become 0xFA, 0x00, which is the order
                        // setValue reads back.
                        Value[0] = ( byte )( Mireds & 0xFF );
                        Value[1] = ( byte )( ( Mireds >> 8 ) & 0xFF );
                        Value[2] = Value[3] = NILL;
                    }
                    break;

                // XY-Farbwerte...
                case ValueType.XY_Value:
                    {
                        // Skalenbereich 0...65535...
                        ushort XColor = ( ushort )System.Math.Round( TheValue.XYVal.X * 65535.0f );
                        // X and Y are fractions 0..1 scaled to 0..65535; e.g. 0.5 gives 32767.5,
                        // rounded to 32768.
                        ushort YColor = ( ushort )System.Math.Round( TheValue.XYVal.Y * 65535.0f );

                        // X goes into bytes 0 and 1, Y into bytes 2 and 3, each low byte first;
                        // 32768 is stored as 0x00, 0x80.
                        Value[0] = ( byte )( XColor & 0xFF );
                        Value[1] = ( byte )( ( XColor >> 8 ) & 0xFF );
                        Value[2] = ( byte )( YColor & 0xFF );
                        Value[3] = ( byte )( ( YColor >> 8 ) & 0xFF);
                    }
                    break;

                // RBGW-Farbwerte....
                case ValueType.RGBW_Value:
                    {
                        // ...auf einenn Datenwert von 0...254 skalieren...
                        Value[0] = ( byte )System.Math.Round( TheValue.RGBWVal.R * 254.0 / 100.0 );
                        // Each RGBW channel is a percentage scaled to 0..254 rather than 255; e.g.
                        // 50 gives 127 and 100 gives 254.
                        Value[1] = ( byte )System.Math.Round( TheValue.RGBWVal.G * 254.0 / 100.0 );
                        Value[2] = ( byte )System.Math.Round( TheValue.RGBWVal.B * 254.0 / 100.0 );
                        Value[3] = ( byte )System.Math.Round( TheValue.RGBWVal.W * 254.0 / 100.0 );
                    }
                    break;

                // None, also alles auf NILL...
                default:
                    {
                        // Covers None and any other type, giving an all-zero frame.
                        Value[0] = Value[1] = Value[2] = Value[3] = NILL;
                    }
                    break;
            }
            return Value;
        }

        /// <summary>
        /// Gibt die aktuell eingestellten Wochentage als Bit-String zurück.
        /// MO DI MI DO FR SA SO.
        /// </summary>
        /// <returns>
        /// Tage an denen das Kommando aktiv ist. 
        /// (e.g. MO = 1000000, FR = 0000100, MO, FR = 1000100)
        /// </returns>
        public string getWeekdaysString()
        {
            // Only the low seven bits are kept, and padding to seven digits preserves leading zero
            // days; e.g. 0x44 becomes "1000100".
            byte days = ( byte )( ( byte )DaysOfWeek & 0x7F );
            return System.Convert.ToString( days, 2 ).PadLeft( 7, '0' ); 
        }

        /// <summary>
        /// Wert einstellen.
        /// </summary>
        /// <param name="TheValues">Aktueller Wert</param>
        /// <returns></returns>
        public TplCmd setValue( params byte[] TheValues )
        {
            // Skalierungswert (0..100%)...
            if( Func < TplFunc.ColourTemp )
            {
                // Inverse of the ScaleValue packing: byte 128 gives 50.2, rounded to 50 percent;
                // this branch also catches None and every other function ordered below ColourTemp.
                Value.ScaleVal = ( byte )System.Math.Round( TheValues[0] * 100.0f / 255.0f );
                // Unlike CmdValue, setValue writes ValType itself and so never rejects a type;
                // TheValues needs 1, 2 or 4 bytes depending on the branch, and fewer throw an
                // index exception.
                Value.ValType = ValueType.ScaleValue;
            }

            // Farbtemperatur in Grad Kelvin (0..1000000)...
            else if( Func == TplFunc.ColourTemp )
            {
                // DALI-Kael=Mireds=1000/1000=1
                // DALI-Warm=Mireds=1000/38461=26
                // DALI-Mireds/2 = 13 => 76923
                // 1000000 / 26 = 38461.3
                // 1000000 / 13 = 76923.1

                ushort Mireds = ( ushort )( TheValues[1] << 8 | TheValues[0] );
                
                // The mireds were rebuilt from byte 1 as high and byte 0 as low, e.g. 0xFA, 0x00
                // gives 250 and 1000000 / 250 = 4000 K; zero maps back to 0 Kelvin, mirroring
                // getValueBytes.
                if( Mireds != 0 )
                {
                    Value.Temperatur = ( ushort )System.Math.Round( 1000000.0f / Mireds );
                }
                else
                {
                    Value.Temperatur = 0x00;
                }
                Value.ValType = ValueType.TemperaturValue;
            }

            // XY-Farbwerte rekonstruieren....
            else if( Func == TplFunc.ColourXY )
            {
                // Farbunscha auf einem Datenwert von 0..65535 skalieren...
                ushort XColor = ( ushort )( TheValues[1] << 8 | TheValues[0] );
                // Y comes from bytes 2 and 3, matching the layout getValueBytes writes.
                ushort YColor = ( ushort )( TheValues[3] << 8 | TheValues[2] );

                // Dividing by 65535 restores the 0..1 fraction; 32768 gives about 0.50001.
                Value.XYVal.X = XColor / 65535.0f;
                Value.XYVal.Y = YColor / 65535.0f;

                Value.ValType = ValueType.XY_Value;
            }

            // RGBW-Farbwerte....
            else if( Func == TplFunc.ColourRGBW )
            {
                // Farbunscha/Helligkeit auf einenn Datenwert von 0.254 skalieren...
                Value.RGBWVal.R = ( byte )System.Math.Round( TheValues[0] * 100.0f / 254.0f );
                // Inverse of the 0..254 channel scaling: 127 gives 50 and 254 gives 100.
                Value.RGBWVal.G = ( byte )System.Math.Round( TheValues[1] * 100.0f / 254.0f );
                Value.RGBWVal.B = ( byte )System.Math.Round( TheValues[2] * 100.0f / 254.0f );
                Value.RGBWVal.W = ( byte )System.Math.Round( TheValues[3] * 100.0f / 254.0f );

                Value.ValType = ValueType.RGBW_Value;
            }

            // If Func matched no branch, Value is returned unchanged.
            return this;
        }

        /// <summary>
        /// FadeTime einstellen.
        /// </summary>
        /// <param name="TheValue"></param>
        public TplCmd setFadeTime( byte TheValue )
        {
            // Scale functions store a ValueFadeIn and colour functions a ColourFadeIn; only one of
            // the two FadeIn fields is written, and ToXml reads back the same one by the same
            // test.
            if( Func < TplFunc.ColourTemp )
            {
                try
                {
                    FadeIn.VFadeTime = ( ValueFadeIn )TheValue;
                }
                catch
                {
                    FadeIn.VFadeTime = ValueFadeIn.VFadeIn0;
                }
            }
            else 
            {
                try
                {
                    FadeIn.CFadeTime = ( ColourFadeIn )TheValue;
                }
                catch
                {
                    FadeIn.CFadeTime = ColourFadeIn.CFadeIn1;
                }
            }
            return this;
        }

        /// <summary>
        /// Weekdays einstellen.
        /// </summary>
        /// <param name="TheValue">Wochentage-Bitfeld 0...127</param>
        /// <returns></returns>
        public TplCmd setWeekdays( byte TheValue )
        {
            // Bits above the seventh are dropped, so 0xFF is stored as 0x7F.
            DaysOfWeek = ( Weekdays ) ( TheValue & 0x7F );
            return this;
        }

        /// <summary>
        /// Wochentag setzen oder löschen.
        /// </summary>
        /// <param name="TheDay">Wochentag MO...SU</param>
        /// <param name="Enabled">Setzen: true, Löschen: false</param>
        /// <returns></returns>
        public TplCmd setWeekday( Weekdays TheDay, bool Enabled )
        {
            if( Enabled )
            {
                // OR adds the day's bit and leaves the others as they are.
                DaysOfWeek |= TheDay;
            }
            else
            {
                // AND with the complement clears only the given day's bit; e.g. 0x44 without 0x04
                // gives 0x40.
                byte TheDayFrame = ( byte )( ( byte )DaysOfWeek & ~( byte )TheDay );
                DaysOfWeek = ( Weekdays )TheDayFrame;
            }
            return this;
        }

        /// <summary>
        /// Uhrzeit - Stunde einstellen
        /// </summary>
        /// <param name="TheValue">Uhrzeit - Stunde 0...23</param>
        /// <returns></returns>
        public TplCmd setHour( byte TheValue )
        {
            // Stored as given; no range is enforced here.
            Hour = TheValue;
            return this;
        }

        /// <summary>
        /// Uhrzeit - Minute einstellen.
        /// </summary>
        /// <param name="TheValue">Uhrzeit - Minute 0...50</param>
        /// <returns></returns>
        public TplCmd setMinute( byte TheValue )
        {
            // Stored as given; no range is enforced here.
            Minute = TheValue;
            return this;
        }

        /// <summary>
        /// Uhrzeit einstellen - von DayTime-Datenbyte des Timers abgeleitet
        /// </summary>
        /// <param name="TheValue">Uhrzeit - DayTime.</param>
        /// <returns></returns>
        public TplCmd setDayTime( byte TheValue )
        {
            // Hour comes from the bits above the lowest three and minute from those three bits in
            // steps of 10; e.g. 99 (0b01100011) gives hour 12 and minute 30.
            Hour = ( byte )( ( TheValue >> 3 ) & 0x3F );
            Minute = ( byte )( ( TheValue & 0x07 ) * 10 );
            // Three bits allow 60 and 70 minutes, which are capped to 50.
            if( Minute > 50 ) { Minute = 50; }
            return this;
        }

        /// <summary>
        /// Diese Methode erstellt eine neue TplCmd mit den Werten der aktuelle Instanz.
        /// Wird zur Erzeugung einer Kopie der TplCmd verwendet.
        /// </summary>
        /// <returns>Kopie von TplCmd</returns>
        public TplCmd Clone()
        {
            // The constructor sets ValType through CmdFunc, then the initializer assigns every
            // field of this instance over those defaults, including Value and FadeIn.
            return new TplCmd( this.Index, this.Func )
            {
                FadeIn = this.FadeIn, Value = this.Value,
                Hour = this.Hour, Minute = this.Minute,
                DaysOfWeek = this.DaysOfWeek
            };
        }

        /// <summary>
        /// Reverses a string.
        /// </summary>
        /// <param name="s">String to reverse.</param>
        /// <returns>Reversed string.</returns>
        private string Reverse(string s)
        {
            // A null string is returned as null rather than throwing.
            if (s == null) return null;
            char[] charArray = s.ToCharArray();
            System.Array.Reverse(charArray);
            return new string(charArray);
        }

        /// <summary>
        /// Gibt den Commands im XML Format zurück.
        /// </summary>
        /// <returns>XmlElement</returns>
        public virtual XmlElement ToXml( XmlDocument doc )
        {
            // The element is named after the runtime type, the same name InitWithXml requires, so
            // subclasses write and read their own element names.
            XmlElement ele = doc.CreateElement( this.GetType().Name );
            XmlAttribute xatt = null;

            xatt = doc.CreateAttribute( "func" );
            xatt.Value = Func.ToString();
            ele.Attributes.Append( xatt );

            xatt = doc.CreateAttribute( "value" );
            // InitWithXml reads this attribute back as a single number, or as ';'-separated parts
            // for XY and RGBW.
            xatt.Value = Value.ToString();
            ele.Attributes.Append( xatt );

            xatt = doc.CreateAttribute( "fadeIn" );
            // Written as the enum name of whichever fade field matches the function class.
            xatt.Value = (Func < TplFunc.ColourTemp ) ? FadeIn.VFadeTime.ToString() : FadeIn.CFadeTime.ToString();
            ele.Attributes.Append( xatt );

            xatt = doc.CreateAttribute( "time" );
            // Two-digit zero padding, e.g. hour 8 and minute 5 become "08:05", which InitWithXml
            // splits at ':'.
            xatt.Value = string.Format( "{0:d02}:{1:d02}", Hour, Minute );
            ele.Attributes.Append( xatt );

            xatt = doc.CreateAttribute( "weekdays" );
            // The seven-character bit string InitWithXml parses back in base 2.
            xatt.Value = getWeekdaysString();
            ele.Attributes.Append( xatt );

            return ele;
        }

        /// <summary>
        /// Initialisiert den Class mit den Werten aus dem XML-Element.
        /// </summary>
        /// <param name="element">Das XML-Element.</param>
        public virtual void InitWithXml( XmlElement element )
        {
            // A null element or one named for another type leaves the command untouched.
            if( element == null || element.Name != this.GetType().Name )
                return;

            XmlAttribute xatt = null;
            xatt = element.Attributes["fadeIn"];
            if( xatt != null && !string.IsNullOrEmpty( xatt.Value ) )
            {
                try
                {
                    // Enum.Parse ignores case here; a name that does not parse is swallowed by the
                    // empty catch and the previous fade time stays.
                    if( Func < TplFunc.ColourTemp )
                        FadeIn.VFadeTime = ( ValueFadeIn ) System.Enum.Parse( typeof( ValueFadeIn ), xatt.Value, true );
                    else
                        FadeIn.CFadeTime = ( ColourFadeIn ) System.Enum.Parse( typeof( ColourFadeIn ), xatt.Value, true );
                }
                catch {  }
            }

            xatt = element.Attributes["value"];
            if( xatt != null && !string.IsNullOrEmpty( xatt.Value ) )
            {
                // The type is cleared first, so a value that fails to parse leaves ValType at None
                // instead of a stale type.
                Value.ValType = ValueType.None;
                if( Func < TplFunc.ColourTemp )
                {
                    byte nVal = 0x00;
                    if( byte.TryParse( xatt.Value, out nVal ) )
                    {
                        // Percentages above 100 are capped; e.g. "150" becomes 100, while "300"
                        // already fails byte parsing and leaves None.
                        if( nVal > 100 ) nVal = 100;
                        Value.ValType = ValueType.ScaleValue;
                        Value.ScaleVal = nVal;
                    }
                }
                else if( Func == TplFunc.ColourTemp )
                {
                    // The Kelvin number is parsed straight into the Temperatur member.
                    if( ushort.TryParse( xatt.Value, out Value.Temperatur ) )
                    {
                        Value.ValType = ValueType.TemperaturValue;
                    }
                }
                else
                {
                    // XY needs exactly two parts and RGBW exactly four; commas become dots and the
                    // invariant culture is used, so "0,31;0,33" and "0.31;0.33" read alike.
                    string[] values = xatt.Value.Split( ';' );
                    if( values.Length == 2 && Func == TplFunc.ColourXY )
                    {
                        if( float.TryParse( values[0].Replace( ',', '.' ),
                                System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture.NumberFormat,
                                out Value.XYVal.X )
                         && float.TryParse( values[1].Replace( ',', '.' ),
                                System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture.NumberFormat,
                                out Value.XYVal.Y )
                        )
                        {
                            Value.ValType = ValueType.XY_Value;
                        }
                    }
                    else if( values.Length == 4 && Func == TplFunc.ColourRGBW )
                    {
                        if( byte.TryParse( values[0], out Value.RGBWVal.R )
                         && byte.TryParse( values[1], out Value.RGBWVal.G )
                         && byte.TryParse( values[2], out Value.RGBWVal.B )
                         && byte.TryParse( values[3], out Value.RGBWVal.W )
                        )
                        {
                            Value.ValType = ValueType.RGBW_Value;
                        } 
                    }
                }
            }

            xatt = element.Attributes["time"];
            if( xatt != null && !string.IsNullOrEmpty( xatt.Value ) )
            {
                string[] time = xatt.Value.Split( ':' );
                if( time.Length == 2 )
                {
                    // A part that fails to parse sets that member to 0, as TryParse does; e.g.
                    // "xx:30" gives hour 0 and minute 30.
                    byte.TryParse( time[0], out Hour );
                    byte.TryParse( time[1], out Minute );
                }
            }

            xatt = element.Attributes["weekdays"];
            if( xatt != null && !string.IsNullOrEmpty( xatt.Value ) )
            {
                // The attribute is read as binary, e.g. "1000100" gives 68, and masked to seven
                // bits; a non-binary string makes Convert.ToByte throw after the earlier
                // attributes were applied.
                byte weekdays = System.Convert.ToByte( xatt.Value, 2 );
                DaysOfWeek = ( Weekdays ) ( weekdays & 0x7F );
            }
        }

        /// <summary>
        /// Initialisiert den Class mit den Werten aus der .csv-File
        /// </summary>
        /// <param name="TheCsvColumns">   1   2 3 4 5   6   7   8   9 0...6
        /// 0;"Daylight-Mode";"002";20;"Lux";"15859de7";"A";"08";"20";"0111100"
        /// </param>
        internal void InitWithCsv( string[] TheCsvColumns )
        {
            // Column 2 holds the value, columns 3 to 5 the remaining XY or RGBW parts, 6 the fade
            // id, 7 and 8 hour and minute, and 9 the weekday bits; unlike InitWithXml the type is
            // not cleared first, so a failed parse keeps the previous value.
            if( Func < TplFunc.ColourTemp )
            {
                // Skalierungswert (0 .. 100%)...
                byte nVal;
                if( byte.TryParse( TheCsvColumns[2], out nVal ) )
                {
                    // Caps the percentage at 100, as InitWithXml does.
                    if( nVal > 100 ) nVal = 100;
                    Value.ValType = ValueType.ScaleValue;
                    Value.ScaleVal = nVal;
                }
            }
            else if( Func == TplFunc.ColourTemp )
            {
                // Color Temperatur in Grad Kelvin...
                if( ushort.TryParse( TheCsvColumns[2], out Value.Temperatur ) )
                {
                    // The column is taken as Kelvin, like the XML attribute.
                    Value.ValType = ValueType.TemperaturValue;
                }
            }
            else if( Func == TplFunc.ColourXY )
            {
                // X- und Y-Farbwert einlesen...
                if( float.TryParse( TheCsvColumns[2].Replace(',', '.'),
                        System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture.NumberFormat,
                        out Value.XYVal.X )
                 && float.TryParse( TheCsvColumns[3].Replace(',', '.'),
                        System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture.NumberFormat,
                        out Value.XYVal.Y )
                )
                {
                    // The type is set only if both coordinates parse.
                    Value.ValType = ValueType.XY_Value;
                }
            }
            else if( Func == TplFunc.ColourRGBW )
            {
                // RGBW-Farbwerte einlesen...
                if( byte.TryParse( TheCsvColumns[2], out Value.RGBWVal.R )
                 && byte.TryParse( TheCsvColumns[3], out Value.RGBWVal.G )
                 && byte.TryParse( TheCsvColumns[4], out Value.RGBWVal.B )
                 && byte.TryParse( TheCsvColumns[5], out Value.RGBWVal.W )
                 )
                {
                    // All four channels must parse as bytes for the type to be set.
                    Value.ValType = ValueType.RGBW_Value;
                }
            }

            try
            {
                byte FadeTimeID;
                // A fade id that does not parse leaves the fade time unchanged.
                if( byte.TryParse( TheCsvColumns[6], out FadeTimeID ) )
                {
                    // Ids 0..20 are taken for scale functions and 0..15 for colour functions; an
                    // id outside its range falls back to VFadeIn0.
                    if( Func < TplFunc.ColourTemp && FadeTimeID <= 20 )
                    {
                        FadeIn.VFadeTime = ( ValueFadeIn )FadeTimeID;
                    }
                    else if( Func >= TplFunc.ColourTemp && FadeTimeID <= 15 )
                    {
                        FadeIn.CFadeTime = ( ColourFadeIn )FadeTimeID;
                    }
                    else
                        FadeIn.VFadeTime = ValueFadeIn.VFadeIn0;
                }
            }
            catch
            {
                FadeIn.VFadeTime = ValueFadeIn.VFadeIn0;
            }

            // Failed hour or minute parsing yields 0; the weekday column is read as a binary
            // string, e.g. "0111100" gives 60.
            byte.TryParse( TheCsvColumns[7], out Hour );
            byte.TryParse( TheCsvColumns[8], out Minute );
            DaysOfWeek = ( Weekdays )System.Convert.ToByte( TheCsvColumns[9], 2 );
        }
        #endregion
    }
}
