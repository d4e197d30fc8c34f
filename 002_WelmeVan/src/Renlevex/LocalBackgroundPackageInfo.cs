/*
 * Serializable Jce record for a local background package. WriteTo and ReadFrom pair each of ten
 * fields with a fixed tag from 0 to 9, and Display prints the same fields with their names into a
 * StringBuilder. Field initializers give the values that remain when a read finds no data for a
 * tag.
 */
using System.Text;


using Wup.Jce;

namespace Renlevex{
    /// <summary>
    /// Sealed Jce struct whose empty constructor leaves every field at its initializer, for example
    /// iOverheadLevel at 1 and strings empty.
    /// </summary>
    public sealed class LocalBackgroundPackageInfo : JceStruct{
        public LocalBackgroundPackageInfo(){
        }
        private string _sIdentifyKey = "";
        public string sIdentifyKey
        {
            get{ return _sIdentifyKey ;}
            set{ _sIdentifyKey = value ;}
        }

        private long _iIid;
        public long iIid
        {
            get{ return _iIid ;}
            set{ _iIid = value ;}
        }

        private string _sName = "";
        public string sName
        {
            get{ return _sName ;}
            set{ _sName = value ;}
        }

        private string _sDesc = "";
        public string sDesc
        {
            get{ return _sDesc ;}
            set{ _sDesc = value ;}
        }

        private int _iResourceType;
        public int iResourceType
        {
            get{ return _iResourceType ;}
            set{ _iResourceType = value ;}
        }

        private int _iOverheadLevel = 1;
        public int iOverheadLevel
        {
            get{ return _iOverheadLevel ;}
            set{ _iOverheadLevel = value ;}
        }

        private string _sPackageLocalPath = "";
        public string sPackageLocalPath
        {
            get{ return _sPackageLocalPath ;}
            set{ _sPackageLocalPath = value ;}
        }

        private string _sThumbPicPath = "";
        public string sThumbPicPath
        {
            get{ return _sThumbPicPath ;}
            set{ _sThumbPicPath = value ;}
        }

        private string _sAnimationPath = "";
        public string sAnimationPath
        {
            get{ return _sAnimationPath ;}
            set{ _sAnimationPath = value ;}
        }

        private string _sThumbBackUrl = "";
        public string sThumbBackUrl
        {
            get{ return _sThumbBackUrl ;}
            set{ _sThumbBackUrl = value ;}
        }

        private string _sPackageUrl = "";
        public string sPackageUrl
        {
            get{ return _sPackageUrl ;}
            set{ _sPackageUrl = value ;}
        }

        /// <summary>
        /// Writes fields in tag order 0 to 9. These tags must stay identical to those in ReadFrom,
        /// and changing one makes previously written data come back in the wrong field.
        /// </summary>
        public override void WriteTo(JceOutputStream _os)
        {
            _os.Write(sIdentifyKey, 0, false);
            _os.Write(sName, 1, false);
            _os.Write(sDesc, 2, false);
            _os.Write(iResourceType, 3);
            _os.Write(iOverheadLevel, 4);
            _os.Write(sPackageLocalPath, 5, false);
            _os.Write(sThumbPicPath, 6, false);
            _os.Write(sAnimationPath, 7, false);
            _os.Write(sThumbBackUrl, 8, false);
            _os.Write(sPackageUrl, 9, false);
        }

        /// <summary>
        /// Each Read receives the current value and the field's tag, with false as the last
        /// argument, so each tag is read as optional. A missing tag therefore leaves the existing
        /// value, e.g. iOverheadLevel stays 1.
        /// </summary>
        public override void ReadFrom(JceInputStream _is)
        {
            this.sIdentifyKey = _is.Read(this.sIdentifyKey, 0, false);
            this.sName = _is.Read(this.sName, 1, false);
            this.sDesc = _is.Read(this.sDesc, 2, false);
            this.iResourceType = _is.Read(this.iResourceType, 3, false);
            this.iOverheadLevel = _is.Read(this.iOverheadLevel, 4, false);
            this.sPackageLocalPath = _is.Read(this.sPackageLocalPath, 5, false);
            this.sThumbPicPath = _is.Read(this.sThumbPicPath, 6, false);
            this.sAnimationPath = _is.Read(this.sAnimationPath, 7, false);
            this.sThumbBackUrl = _is.Read(this.sThumbBackUrl, 8, false);
            this.sPackageUrl = _is.Read(this.sPackageUrl, 9, false);
        }

        /// <summary>
        /// Produces a labelled text dump of the same fields at the given indent level, in the same
        /// order as the tags.
        /// </summary>
        public override void Display(StringBuilder _os, int _level)
        {
            JceDisplayer _ds = new JceDisplayer(_os, _level);
            _ds.Display(this.sIdentifyKey, "sIdentifyKey");
            _ds.Display(this.sName, "sName");
            _ds.Display(this.sDesc, "sDesc");
            _ds.Display(this.iResourceType, "iResourceType");
            _ds.Display(this.iOverheadLevel, "iOverheadLevel");
            _ds.Display(this.sPackageLocalPath, "sPackageLocalPath");
            _ds.Display(this.sThumbPicPath, "sThumbPicPath");
            _ds.Display(this.sAnimationPath, "sAnimationPath");
            _ds.Display(this.sThumbBackUrl, "sThumbBackUrl");
            _ds.Display(this.sPackageUrl, "sPackageUrl");
        }
    }

}
