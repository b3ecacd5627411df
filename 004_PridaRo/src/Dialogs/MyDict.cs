/*
 * Plain data records: dictionary metadata with codes, two name fields, a database name and a flag,
 * plus a passphrase and its entropy bits mapped from JSON keys.
 */
using System;
using Microsoft.UI.Xaml.Controls;
using Newtonsoft.Json;
using PridaRo.Utils;

namespace PridaRo.Dialogs;

public class MyDict
{
    public string Code { get; set; }
    public string SubCode { get; set; }
    public string Dicname_en { get; set; }
    public string Dicname_it { get; set; }
    public string DbName { get; set; }
    public string Flag { get; set; }
}

public class Passphrase
{
    [JsonProperty(PropertyName = "passphrase")]
    public String Pass { get; set; }
    [JsonProperty(PropertyName = "entropy_bits")]
    public int Entropy { get; set; }
}
