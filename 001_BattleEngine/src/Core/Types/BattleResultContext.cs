/*
 * Mutable value record holding a client id, result code and cause for a battle result, with a
 * default of client 5, code 0, cause Other.
 */
using System;
namespace BattleEngine.Core.Types;

public record struct BattleResultContext
    : IEquatable<BattleResultContext>
{
    public ushort ClientId { readonly get; set; }
    public ushort ResultCode { readonly get; set; }
    public ResultCause ResultCause { readonly get; set; }

    public static BattleResultContext CreateDefault() => new()
    {
        ClientId = 5,
        ResultCode = 0,
        ResultCause = ResultCause.Other,
    };
}
