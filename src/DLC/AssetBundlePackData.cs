/*
 * An immutable record of a pack's id, download url and size, built by the providers and read by
 * AssetBundlePack. ToString puts the three values on separate lines for log output.
 */
namespace DLC
{
    public class AssetBundlePackData : IAssetBundlePackData
    {
        private readonly string _id;
        private readonly string _url;
        private readonly int _size;

        public AssetBundlePackData(string id, string url, int size)
        {
            _id = id;
            _url = url;
            _size = size;
        }

        public string id
        {
            get { return _id; }
        }

        public string url
        {
            get { return _url; }
        }

        public int size
        {
            get { return _size; }
        }

        public override string ToString()
        {
            return string.Format("id = {0}\nurl = {1}\nsize = {2}",id,url,size);
        }
    }
}
