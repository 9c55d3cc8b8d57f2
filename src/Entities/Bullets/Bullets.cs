/*
 * Keeps a static table from Bullet id to BulletInfo, filled by Initialize from the bullet children
 * of a node. GetBullet returns null for ids never loaded.
 */
using System.Collections.Generic;
using Bravelio.Enums;

using System.Xml;
using XmlNode = System.Xml.XmlNode;
using Bravelio.Utils;

namespace Bravelio.Entities.Bullets
{
    public class Bullets
    {
        #region variables

        static Dictionary<Bullet, BulletInfo> bullets = new Dictionary<Bullet, BulletInfo>();

        #endregion

        #region public methods

        public static void Initialize(XmlNode inNode)
        {
            XmlParser.ParseXmlNode(inNode, "bullet", new XmlChildMatchDelegate(initializeBullet));
        }
        /// <summary>
        /// Returns the stored instance, not a copy.
        /// </summary>
        public static BulletInfo GetBullet(Bullet inBullet)
        {
            if (bullets.ContainsKey(inBullet))
            {
                return bullets[inBullet];
            }
            return null;
        }

        #endregion

        #region private methods

        static void initializeBullet(XmlNode inNode)
        {
            BulletInfo _bullet = new BulletInfo(inNode);

            // The first node for an id wins, and later duplicates are dropped.
            if (!bullets.ContainsKey(_bullet.Bullet))
            {
                bullets.Add(_bullet.Bullet, _bullet);
            }
        }

        #endregion
    }
}
