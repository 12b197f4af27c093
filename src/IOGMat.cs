using UnityEngine;

public interface IOGMat {

    /// <summary>
    /// Initialize MAT API.  Call as soon as possible to let the API running while your game is loading.
    /// </summary> 
    /// <param name="advertiserId">MAT Advertiser Id</param>
    /// <param name="conversionKey">MAT Conversion Key</param>
    void Init(string advertiserId, string conversionKey);
    void EnableLogging(bool enableLogging);
}
