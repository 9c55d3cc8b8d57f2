/*
 * Describes one bullet type. The id, source, launch angle and trail size come from XML attributes,
 * while the enemy flag and the damage area, power and distance keep default values until
 * Initialize or IsEnemy sets them. Bullets.GetBullet returns the registered instance itself, so
 * calling Initialize on it changes what every holder of that instance sees.
 */
#region using

using System;
using XmlNode = System.Xml.XmlNode;
using XmlNodeList = System.Xml.XmlNodeList;
using XmlAttribute = System.Xml.XmlAttribute;
using Bravelio.Utils;
using Bravelio.Enums;

using System.Xml;

#endregion

namespace Bravelio.Entities.Bullets
{
    #region public class BulletInfo

    public class BulletInfo
    {
        #region BulletInfo(...)

        public BulletInfo(XmlNode inNode)
        {
            XmlAttribute attr = inNode.Attributes["id"];

            if (attr != null)
            {
                bullet = (Bullet)(int.Parse(attr.Value));
            }
            attr = inNode.Attributes["src"];
            if (attr != null)
            {
                src = attr.Value;
            }
            attr = inNode.Attributes["a"];
            if (attr != null)
            {
                // The a attribute is in whole degrees; Angle converts it.
                angle = int.Parse(attr.Value);
            }
            attr = inNode.Attributes["tw"];
            if (attr != null)
            {
                trailWidth = int.Parse(attr.Value);
            }
            attr = inNode.Attributes["tl"];
            if (attr != null)
            {
                trailLength = int.Parse(attr.Value);
            }
        }

        #endregion

        #region variables

        Bullet bullet;
        string src;
        int angle;
        int trailWidth;
        int trailLength;

        bool isEnemy;
        int damageArea;
        int attackPower;
        int attackDistance;

        #endregion

        #region access

        public Bullet Bullet
        {
            get { return bullet; }
        }
        public string Src
        {
            get { return src; }
        }
        public int TrailWidth
        {
            get { return trailWidth; }
        }
        /// <summary>
        /// The integer tl value is widened to float.
        /// </summary>
        public float TrailLength
        {
            get { return trailLength; }
        }
        /// <summary>
        /// Converts degrees to radians: a = 90 gives π/2, about 1.5708.
        /// </summary>
        public float Angle
        {
            // radians
            get { return (float)Math.PI * angle / 180f;}
        }
        public bool IsEnemy
        {
            get { return isEnemy;}
            set { isEnemy = value;}
        }
        public int DamageArea
        {
            get { return damageArea; }
        }
        public int AttackPower
        {
            get { return attackPower; }
        }
        public int AttackDistance
        {
            get { return attackDistance; }
        }

        #endregion

        #region methods

        /// <summary>
        /// Sets all combat values at once and leaves the XML-loaded fields untouched.
        /// </summary>
        public void Initialize(bool inEnemy, int inAttackPower, int inAttackDistance, int inDamageArea)
        {
            isEnemy = inEnemy;
            damageArea = inDamageArea;
            attackPower = inAttackPower;
            attackDistance = inAttackDistance;
        }

        #endregion
    }

    #endregion
}
