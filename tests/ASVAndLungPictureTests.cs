using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The ASV targets shown and the dynamic lung picture, through their screens on
/// VentilatorLogic ventilating in ASV.
/// </summary>
public class ASVAndLungPictureTests
{
    [Fact]
    public void ASVReadOutShowsTheTargetMinuteVolume()
    {
        VentilatorLogic vent = TestWorld.Running("ASV", 10);
        Text readOut = TestWorld.Make<Text>("ASV target");
        readOut.gameObject.AddComponent<GetASVValueForText>();
        vent.parameterLogic.GetParam("Percent_MinVol").ChangeValue(120);
        UnityPlayer.Run(30);

        // 120 % of 100 ml/min per kg for the default patient's IBW of 70 kg.
        Assert.Equal(70f, vent.patientModel.getIBW(), 0);
        Assert.Equal("8.4", readOut.text);
    }

    [Fact]
    public void LungPictureInflatesOnInspirationAndDeflatesOnExpiration()
    {
        TestWorld.Running("ASV", 10);
        Sprite[] sizes = Enumerable.Range(0, 10).Select(i => new Sprite()).ToArray();
        Image cutouts = TestWorld.Make<Image>("Lung_Cutouts");
        DynamicLung picture = TestWorld.Make<DynamicLung>("DynamicLung", d =>
        {
            d.Lung_Cutouts = cutouts;
            d.BronchialSprites = d.LungGrids = d.HeartSprites = new Sprite[0];
            d.LungConditions = Enumerable.Repeat(new LungSpriteContainer { lungs = sizes }, 5).ToArray();
        });
        // The picture as the last frame left it: full at the end of an inspiration, empty at the
        // end of an expiration.
        var inflated = new List<int>();
        var deflated = new List<int>();
        UnityAction endInspiration = () => inflated.Add(System.Array.IndexOf(sizes, cutouts.sprite));
        UnityAction endExpiration = () => deflated.Add(System.Array.IndexOf(sizes, cutouts.sprite));
        EventSystemExtension.EndInspiration.AddListener(endInspiration);
        EventSystemExtension.StartInspiration.AddListener(endExpiration);
        UnityPlayer.Run(20);
        EventSystemExtension.EndInspiration.RemoveListener(endInspiration);
        EventSystemExtension.StartInspiration.RemoveListener(endExpiration);
        picture.Shutdown();

        Assert.True(inflated.Count > 5);
        Assert.True(inflated.Min() > deflated.Max());
    }
}
