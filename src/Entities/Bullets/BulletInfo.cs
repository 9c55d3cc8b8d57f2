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
            XmlAttribute id = inNode.Attributes["id"];

            if (id != null)
            {
                bullet = (Bullet)(int.Parse(id.Value));
            }
            id = inNode.Attributes["src"];
            if (id != null)
            {
                src = id.Value;
            }
            id = inNode.Attributes["a"];
            if (id != null)
            {
                angle = int.Parse(id.Value);
            }
            id = inNode.Attributes["tw"];
            if (id != null)
            {
                trailWidth = int.Parse(id.Value);
            }
            id = inNode.Attributes["tl"];
            if (id != null)
            {
                trailLength = int.Parse(id.Value);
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
        public float TrailLength
        {
            get { return trailLength; }
        }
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
