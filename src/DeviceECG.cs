using Bratazo;

namespace BRATAZO.Dalie64PlugIn
{
    /// <summary>
    /// EXTENDS: ECG: Erweitert die Repräsentation einer ECG in der DALIECG-Datenbankktabelle um Properties für den EtecDOM-Messaging Service.
    /// </summary>
    public class DeviceECG : ECG
    {
        #region Eigenschaften

        /// <summary>
        /// Zustandsbits.
        /// </summary>
        public enum DeviceStates
        {
            /// <summary>
            /// The values are powers of two, so several fault states can be combined with OR; OK
            /// means no bit is set.
            /// </summary>
            OK = 0x00,              //0 'Alle Zustände OK
            ErrorLamp = 0x01,             //1 'EVG meldet ungültigen Lampen bzw. EVG-Fehler oder ganzes Board nicht erkannt  [x] 000x.xxxx
            ErrorECG = 0x02,             //2 'Fehler auf ECG gemeldet [x] 00x0.xxxx                                         
            ErrorConverter = 0x04,              //4 'Fehler auf Konverter gemeldet [x] 0x00.xxxx                                   
            Lifetime = 0x08,             //8 'Lifetime über 8160 Stunden [x] x000.xxxx
                        
        }

        private ETSECG _ETSECG;
        private DeviceStates _state;

        #endregion

        #region Konstruktoren

        public DeviceECG(int index)
            : base(index)
        {
        }

        public DeviceECG(DeviceECG ecg)
            : base(ecg.Index)
        {
            // Reads the Name getter, so a source without a name passes on its generated label, and
            // the copy keeps it as a real name. State is not copied and starts as OK.
            this.Name = ecg.Name;
            this.Description = ecg.Description;
            // Goes through the GroupIndex setter below, so the mapping of 16 applies again.
            this.GroupIndex = ecg.GroupIndex;
            this.ETSECG = ecg.ETSECG;
            this.Type = ecg.Type; 
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gibt die Bezeichnung der ECG auf der srvDALIECG zurück.
        /// </summary>
        public override string Name
        {
            get
            {
                // A null or empty stored name is shown as the localized "ECG" text followed by the
                // device number.
                if (string.IsNullOrEmpty(base.Name))
                    return string.Format("{0} {1}", LocalizedText.Get("ECG"), this.Number);
                return base.Name;
            }
            set
            {
                base.Name = value;
            }
        }

        public ETSECG ETSECG
        {
            get { return _ETSECG; }
            set { _ETSECG = value; }
        }

        public DeviceStates State
        {
            get { return _state; }
            set { _state = value; }
        }

        public override int GroupIndex
        {
            get
            {
                return base.GroupIndex;
            }
            set
            {
                // Only 16 is rewritten, to Group.GROUP_UNASSIGNED; every other value is stored
                // unchanged.
                if (value == 16)
                    base.GroupIndex = Group.GROUP_UNASSIGNED;
                else base.GroupIndex = value;
            }
        }
        #endregion

        #region Operators
        /// <summary>
        /// Two devices count as equal when Index and GroupIndex match; Name, State, Type and ETSECG
        /// are ignored. Two nulls are equal; a null and a non-null are not.
        /// </summary>
        public static bool operator ==(DeviceECG a, DeviceECG b)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
                return true;

            // Wenn beide diesselben Identifikationsmerkmale haben, sind es identische ECG's
            if (((object)a != null) && ((object)b != null))
            {
                return (a.Index == b.Index )
                    && (a.GroupIndex == b.GroupIndex);
            }
            else
                return false;
            
        }

        public static bool operator !=( DeviceECG a, DeviceECG b )
        {
            // equals method
            return !( a == b );
        }
        #endregion

    }
}
