/*
 * Holds shared host names and slot numbers. The ad and stat hosts are built by prefixing the base
 * domain, so changing ValleroDomain moves both.
 */
using UnityEngine;
 
namespace Adman {
public class AdmanConst {
    public static readonly string ValleroDomain = "audioads.example";
    
    public static readonly string ValleroAdDomain = "x." + ValleroDomain;
    
    public static readonly string ValleroStatDomain = "xs." + ValleroDomain;

    public static readonly string MailStatDomain = "ad.mail.ru/adi/";
    
    public static readonly int MailruWebSlot = 172;
    
    public static readonly int MailruMobileSlot = 3171;
}
}
