/*
 * Loads the bundled game data through LitJson and checks that a known ship id resolves to that
 * ship with a prefab path, then checks that VerifyRequest tokens follow only the access token.
 */
using LitJson;
using NUnit.Framework;

public class CatalogueTests
{
	const string TRAINING_SHIP_ID = "57c2b796555c3588345afd95";

	[Test]
	public void BundledCatalogueLoadsWithTheTrainingShip()
	{
		BackendManager.LoadLocalFullGameData(JsonMapper.ToObject<HttpFullGameData>(LocalData.game));

		HttpShip ship = BackendManager.GetShip(TRAINING_SHIP_ID);
		Assert.AreEqual(TRAINING_SHIP_ID, ship._id);
		Assert.IsFalse(string.IsNullOrEmpty(ship.pathToPrefab));
	}

	[Test]
	public void VerifyTokenDependsOnlyOnTheAccessToken()
	{
		VerifyRequest request = new VerifyRequest("key");

		// A second instance built with the same key must give the same token, so the token depends
		// on no state kept per instance.
		Assert.AreEqual(request.GetToken("token-a"), new VerifyRequest("key").GetToken("token-a"));
		Assert.AreNotEqual(request.GetToken("token-a"), request.GetToken("token-b"));
	}
}
