/*
 * Two plain data holders: Passphrase maps the JSON keys "passphrase" and "entropy_bits" onto its
 * properties through Newtonsoft attributes, and MyDict carries six string properties.
 */
using Newtonsoft.Json;
namespace PridaRo.Dialogs
{
    public class Passphrase
    {
        [JsonProperty("passphrase")]
        public string Pass { get; set; }
        [JsonProperty("entropy_bits")]
        public int Entropy { get; set; }
    }

    public class MyDict
    {
        public string Code { get; set; }
        public string SubCode { get; set; }
        public string Dicname_en { get; set; }
        public string Dicname_it { get; set; }
        public string DbName { get; set; }
        public string Flag { get; set; }
        public MyDict()
        {
        }
    }

}
