namespace BRATAZO.Dalie64PlugIn
{
    /// <summary>
    /// One of the 16 DALI groups of the gateway.
    /// </summary>
    public class Group : ControllerItem
    {
        /// <summary>
        /// Group index of an ECG that belongs to no group.
        /// </summary>
        public const int GROUP_UNASSIGNED = -1;

        private ETSParameter _etsParameter;

        public Group(int index) : base(index)
        {
        }

        /// <summary>
        /// The host parameter of this group; while it is bound, the group takes its name.
        /// </summary>
        public ETSParameter ETSParameter
        {
            get { return _etsParameter; }
            set { _etsParameter = value; OnNotifyPropertyChanged("Name"); }
        }

        public override string Name
        {
            get { return _etsParameter != null ? _etsParameter.Name : NameOr(Bratazo.LocalizedText.Get("GROUP", "Group")); }
        }

        public void AddECG(ECG ecg)
        {
            ecg.Group = this;
        }

        public void RemoveECG(ECG ecg)
        {
            if (ecg.Group == this)
            {
                ecg.Group = null;
            }
        }
    }
}
