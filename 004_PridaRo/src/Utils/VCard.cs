using System.Text;

namespace PridaRo.Utils;

/// <summary>
/// A vCard 3.0 contact card built with chained setters (dlgOptions export, dlgCompression
/// signature); GetVCardContent gives the .vcf text. Empty fields are left out.
/// </summary>
public sealed class VCard
{
    private string image, name, lastName, company, title, address, city, zipCode, state, country,
        cellphone, telephone, fax;

    /// <summary>The photo as base64 JPEG data.</summary>
    public VCard SetImage(string value) { image = value; return this; }
    public VCard SetName(string value) { name = value; return this; }
    public VCard SetLastName(string value) { lastName = value; return this; }
    public VCard SetCompany(string value) { company = value; return this; }
    public VCard SetTitle(string value) { title = value; return this; }
    public VCard SetAddress(string value) { address = value; return this; }
    public VCard SetCity(string value) { city = value; return this; }
    public VCard SetZipCode(string value) { zipCode = value; return this; }
    public VCard SetState(string value) { state = value; return this; }
    public VCard SetCountry(string value) { country = value; return this; }
    public VCard SetCellphone(string value) { cellphone = value; return this; }
    public VCard SetTelephone(string value) { telephone = value; return this; }
    public VCard SetFax(string value) { fax = value; return this; }

    public string GetVCardContent()
    {
        var card = new StringBuilder();
        card.Append("BEGIN:VCARD\r\nVERSION:3.0\r\n");
        card.Append("N:").Append(Escape(lastName)).Append(';').Append(Escape(name)).Append(";;;\r\n");
        card.Append("FN:").Append(Escape((name + " " + lastName).Trim())).Append("\r\n");
        Line(card, "ORG:", company);
        Line(card, "TITLE:", title);
        if (!string.IsNullOrWhiteSpace(address) || !string.IsNullOrWhiteSpace(city) || !string.IsNullOrWhiteSpace(state)
            || !string.IsNullOrWhiteSpace(zipCode) || !string.IsNullOrWhiteSpace(country))
        {
            card.Append("ADR;TYPE=WORK:;;").Append(Escape(address)).Append(';').Append(Escape(city)).Append(';')
                .Append(Escape(state)).Append(';').Append(Escape(zipCode)).Append(';').Append(Escape(country)).Append("\r\n");
        }
        Line(card, "TEL;TYPE=CELL:", cellphone);
        Line(card, "TEL;TYPE=WORK,VOICE:", telephone);
        Line(card, "TEL;TYPE=WORK,FAX:", fax);
        Line(card, "PHOTO;ENCODING=b;TYPE=JPEG:", image, escape: false);
        card.Append("END:VCARD\r\n");
        return card.ToString();
    }

    private static void Line(StringBuilder card, string key, string value, bool escape = true)
    {
        if (!string.IsNullOrWhiteSpace(value))
            card.Append(key).Append(escape ? Escape(value) : value).Append("\r\n");
    }

    // vCard 3.0 text values escape backslash, comma, semicolon and newlines.
    private static string Escape(string value) => (value ?? string.Empty)
        .Replace("\\", "\\\\").Replace(",", "\\,").Replace(";", "\\;").Replace("\r\n", "\\n").Replace("\n", "\\n");
}
