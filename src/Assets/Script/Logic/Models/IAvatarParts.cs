/*
 * Gives the worn parts of an avatar-like holder, as master-data parts and as inventory entries.
 */
using System.Collections.Generic;

namespace Unlight.Models
{
    /// <summary>
    /// 着ているパーツを持つもの (自分のアバター、他のアバター、クローゼットで試着中の姿)
    /// </summary>
    public interface IAvatarParts
    {
        List<AvatarPart> GetEquipedParts();

        List<AvatarPartInventory> GetEquipedPartInvs();
    }
}
